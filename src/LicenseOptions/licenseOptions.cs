using System;

namespace LicenseOptions
{
    /// <summary>
    /// License options; FormUpdateXML reads and writes the assembly type lists (HardwareLoad.xml,
    /// SoftwareLoad.xml, CameraLoad.xml) with assemblyTypeNamesSerializer.
    /// </summary>
    public class licenseOptions
    {
        public class assemblyTypeNamesSerializer
        {
        }
    }
}
