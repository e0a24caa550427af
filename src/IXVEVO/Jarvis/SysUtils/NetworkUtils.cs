/*
 * Finds the IPv4 address, netmask, hardware address, index and type of a named network interface
 * by walking the linked list from libc getifaddrs. Entries are merged per interface name: AF_INET
 * entries supply the address and netmask, and AF_LINK entries supply the hardware fields. The list
 * is freed in a finally block after all values are copied into managed objects. The named
 * interface is returned only when it has both an IPv4 address and a netmask, and otherwise null.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Net;

namespace IXVEVO.Jarvis.SysUtils
{
    public static class NetworkUtils
    {
        /// <summary>
        /// Mirrors the leading fields of the C struct in sequential order. Only these fields are
        /// read; ifa_name is copied as an ANSI string.
        /// </summary>
        struct ifaddrs {
            public IntPtr ifa_next;
            [MarshalAs(UnmanagedType.LPStr)]
            public string ifa_name;
            public uint ifa_flags;
            public IntPtr ifa_addr;
            public IntPtr ifa_netmask;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct sockaddr {
            public byte sa_len;
            public byte sa_family;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct sockaddr_in {
            byte sin_len;
            public byte sin_family;
            ushort sin_port;
            public uint sin_addr;
        }

        const string iokitLib = "/System/Library/Frameworks/IOKit.framework/IOKit";
        const int AF_INET = 2;
        const int AF_INET6 = 30;
        const int AF_LINK = 18;

        public class NetInterfaceInfo {
            public IPAddress Netmask { get; set; }

			public IPAddress Address { get; set; }

			public byte[] MacAddress { get; set; }

			public ushort Index { get; set; }

			public byte Type { get; set; }
        }

        [DllImport(iokitLib, CharSet=CharSet.Ansi, ExactSpelling=true)]
        static extern IntPtr IOServiceMatching (string s);

        [DllImport(iokitLib, CharSet=CharSet.Ansi, ExactSpelling=true)]
        static extern int IOServiceGetMatchingServices (uint masterPort, IntPtr matching, ref int existing);

        [DllImport(iokitLib, CharSet=CharSet.Ansi, ExactSpelling=true)]
        static extern int IOObjectRetain (int o);

        [DllImport(iokitLib, CharSet=CharSet.Ansi, ExactSpelling=true)]
        static extern int IOObjectRelease (int o);

        [DllImport(iokitLib, CharSet=CharSet.Ansi, ExactSpelling=true)]
        static extern int IOIteratorNext (int o);

        [DllImport(iokitLib, CharSet=CharSet.Ansi, ExactSpelling=true)]
        static extern int IORegistryEntryCreateCFProperties (int entry, out IntPtr properties, IntPtr allocator, uint options);

        [DllImport("libc")]
        private static extern int getifaddrs(out IntPtr ifap);

        [DllImport("libc")]
        private static extern void freeifaddrs(IntPtr ifap);

        public static NetInterfaceInfo GetNetInterfaceInfo(string name) {
            NetInterfaceInfo result = null;
            var addrList = new Dictionary<string, NetInterfaceInfo>();

            // A nonzero return throws before anything is allocated, so there is nothing to free.
            if (getifaddrs(out var addrs) != 0)
                throw new SystemException("getifaddrs() failed");

            try {
                var next = addrs;
                while(next != IntPtr.Zero) {
                    var ifaddr = (ifaddrs) Marshal.PtrToStructure(next, typeof(ifaddrs));
                    // Skips entries with no address, interfaces that are down (bit 1) and loopback
                    // interfaces (bit 8).
                    if (ifaddr.ifa_addr != IntPtr.Zero && ((ifaddr.ifa_flags & 1 /*IFF_UP*/) > 0) && ((ifaddr.ifa_flags & 8/*IFF_LOOPBACK*/) == 0)) {

                        var family = ((sockaddr) Marshal.PtrToStructure(ifaddr.ifa_addr, typeof(sockaddr))).sa_family;
                        NetInterfaceInfo info;
                        // One interface has several entries, one per address family, so they share
                        // one object. A later entry of the same family overwrites an earlier one.
                        if(!addrList.TryGetValue(ifaddr.ifa_name, out info)) {
                            info = new NetInterfaceInfo();
                            addrList.Add(ifaddr.ifa_name, info);
                        }

                        if (family == AF_INET)
                        {
                            // The raw network-order bytes go straight to IPAddress. For example,
                            // bytes C0 A8 01 02 read as 0x0201A8C0 on a little-endian machine give
                            // 192.168.1.2.
                            info.Netmask = new IPAddress(((sockaddr_in)Marshal.PtrToStructure(ifaddr.ifa_netmask, typeof(sockaddr_in))).sin_addr);
                            info.Address = new IPAddress(((sockaddr_in)Marshal.PtrToStructure(ifaddr.ifa_addr, typeof(sockaddr_in))).sin_addr);
                        }
                        else if (family == AF_LINK) {
                            var dl = new sockaddr_dl();
                            dl.Read(ifaddr.ifa_addr);
                            info.MacAddress = new byte[dl.sdl_alen];
                            // The name comes first in sdl_data, so the hardware address starts at
                            // sdl_nlen. For example, "en0" has nlen 3 and a 6-byte address, giving
                            // bytes 3 to 8. Math.Min keeps the copy inside the data.
                            Array.Copy(dl.sdl_data, dl.sdl_nlen, info.MacAddress, 0, Math.Min(info.MacAddress.Length, dl.sdl_data.Length - dl.sdl_nlen));
                            info.Index = dl.sdl_index;
                            info.Type = dl.sdl_type;
                        }
                    }
                    next = ifaddr.ifa_next;
                }
            }
            finally
            {
                freeifaddrs(addrs);
            }

            // A name that is absent, or that has only non-IPv4 entries, yields null.
            if(addrList.ContainsKey(name)) {
                var info = addrList[name];
                if(info.Address != null && info.Netmask != null) {
                    result = info;
                }
            }

            return result;
        }
    }
}
