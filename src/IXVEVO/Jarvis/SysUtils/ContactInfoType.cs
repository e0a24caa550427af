/*
 * Kinds of contact detail that can be asked for when picking a contact.
 */
namespace IXVEVO.Jarvis.SysUtils
{
    public enum ContactInfoType
    {
        Email,
        Fax
    }
}
