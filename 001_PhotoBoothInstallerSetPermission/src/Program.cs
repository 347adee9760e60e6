/*
 * Grants the Everyone group write access to config.json in the application's base directory,
 * printing the path when the file exists.
 */
using System;
using System.IO;
using System.Security.AccessControl;

namespace PhotoBooth.Installer.SetPermissions
{
    class Program
    {
        static void Main(string[] args)
        {
            // The pattern has no wildcard, so at most one path comes back; if the file is missing,
            // the loop does nothing.
            String[] fileToChange = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "config.json");

            foreach(string file in fileToChange)
            {
                Console.WriteLine(file);

                FileSecurity fileSecurity = File.GetAccessControl(file);
                // The rule is added to the ACL read above, so existing entries are kept.
                fileSecurity.AddAccessRule(new FileSystemAccessRule("Everyone", FileSystemRights.Write, AccessControlType.Allow));
                File.SetAccessControl(file, fileSecurity);
            }
        }
    }
}
