namespace IXVEVO.OMP
{
    /// <summary>
    /// An object to store in the vault: its class, the object, and the application domain it belongs
    /// to.
    /// </summary>
    public class VaultDataCreatable
    {
        public string __class { get; set; }

        public object __item { get; set; }

        public string __appdomain { get; set; }
    }
}
