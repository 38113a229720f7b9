using System;
using System.Reflection;
using Utils.Interfaces;

namespace Utils
{
    /// <summary>
    /// Reads the attributes of the entry assembly, the program that is running.
    /// </summary>
    public class AssemblyHelper : IAssemblyHelper
    {
        public static AssemblyHelper Instance { get; } = new AssemblyHelper();

        /// <summary>
        /// GetEntryAssembly can return null, as when called from unmanaged code; the assembly
        /// holding this class is used then.
        /// </summary>
        private readonly Assembly _assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

        public string AssemblyLocation => _assembly.Location;

        public string AssemblyProduct => GetAttribute<AssemblyProductAttribute>()?.Product;

        public string AssemblyCopyright => GetAttribute<AssemblyCopyrightAttribute>()?.Copyright;

        public string AssemblyCompany => GetAttribute<AssemblyCompanyAttribute>()?.Company;

        public string AssemblyVersion => _assembly.GetName().Version?.ToString();

        private T GetAttribute<T>() where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(_assembly, typeof(T));
        }
    }
}
