/*
 * Builds third-party credit entries for an about screen: each notice holds a component name,
 * version, owner, year and license, and can fill in the name, owner and version it was not given
 * from the file version resource of a loaded assembly. All three public constructors pass into one
 * private constructor. That constructor stores the given values first and then overwrites only the
 * blank ones. License is a small named value with a few shared instances.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace OptaneUI.About.Copyright
{
    public class CopyrightNotice
    {
        public string ComponentName { get; }
        public string Version { get; }
        public string Owner { get; }
        public uint Year { get; }
        public License License { get; }

        public string FullName => ComponentName + " " + Version;

        public string CopyrightString => $"Copyright © {Year} {Owner}";

        public CopyrightNotice(string component, string owner, string version, uint year, License license) 
            : this(null, component, owner, version, year, license)
        {
        }

        public CopyrightNotice(string assemblyName, uint year, License license) 
            : this(assemblyName, null, null, null, year, license)
        {
        }

        public CopyrightNotice(string assemblyName, string version, uint year, License license) 
            : this(assemblyName, null, null, version, year, license)
        {
        }

        /// <summary>
        /// Given values win, because each of the three fallbacks below runs only when its argument
        /// is null or empty. Without an assembly name, as with the first public constructor,
        /// nothing is looked up and the fields keep exactly what was passed.
        /// </summary>
        private CopyrightNotice(string assemblyName, string componentName, string owner, string version, uint year, License license)
        {
            ComponentName = componentName;
            Version = version;
            Owner = owner;
            Year = year;
            License = license;

            if (string.IsNullOrEmpty(assemblyName))
            {
                return;
            }

            // Assembly.Load throws when the assembly cannot be resolved, and that exception leaves
            // this constructor.
            var assemblyLocation = Assembly.Load(assemblyName).Location;
            if (assemblyLocation == null)
            {
                return;
            }

            var assemblyVersionInfo = FileVersionInfo.GetVersionInfo(assemblyLocation);

            if (string.IsNullOrEmpty(componentName))
            {
                ComponentName = string.IsNullOrWhiteSpace(assemblyVersionInfo.ProductName)
                    ? Path.GetFileNameWithoutExtension(assemblyLocation)
                    : assemblyVersionInfo.ProductName;
            }

            if (string.IsNullOrEmpty(owner))
            {
                // ComponentName is already resolved by this point, so if both the product and
                // company names are blank, a file Foo.dll gives Foo as both component and owner.
                Owner = string.IsNullOrWhiteSpace(assemblyVersionInfo.CompanyName)
                    ? ComponentName ?? ""
                    : assemblyVersionInfo.CompanyName;
            }

            if (string.IsNullOrEmpty(version))
            {
                // The product version is preferred, and the file version is used only when the
                // product version is blank.
                Version = string.IsNullOrWhiteSpace(assemblyVersionInfo.ProductVersion)
                    ? assemblyVersionInfo.FileVersion
                    : assemblyVersionInfo.ProductVersion;
            }
        }
    }

    public class License
    {
        public static readonly License Apache = new License("Apache License 2.0");
        public static readonly License BSD3 = new License("BSD 3-Clause Licence");
        public static readonly License CPOL = new License("The Code Project Open License (CPOL) 1.02");
        public static readonly License MIT = new License("MIT License");

        public string Name { get; }

        public License(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
