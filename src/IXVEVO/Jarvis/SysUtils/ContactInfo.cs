/*
 * Two data holders: a contact with a display name and a list of details, where each detail has a
 * fixed ContactInfoType, work and personal values, and extra values. The lists are created in the
 * constructors and have no setters, so they are never null.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Jarvis.SysUtils
{
    public sealed class ContactInfoDetails
    {
        public ContactInfoDetails(ContactInfoType type)
        {
            Type = type;
            Others = new List<string>();
        }

        public ContactInfoType Type { get; }
        public string Work { get; set; }
        public string Personal { get; set; }
        public List<string> Others { get; }
    }

    public sealed class ContactInfo
    {
        public string DisplayName { get; set; }
        public List<ContactInfoDetails> Details { get; }

        public ContactInfo()
        {
            Details = new List<ContactInfoDetails>();
        }
    }
}
