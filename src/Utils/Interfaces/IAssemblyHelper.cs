namespace Utils.Interfaces
{
    /// <summary>
    /// The program's own assembly facts: where it runs from and its product attributes.
    /// </summary>
    public interface IAssemblyHelper
    {
        string AssemblyLocation { get; }
        string AssemblyProduct { get; }
        string AssemblyCopyright { get; }
        string AssemblyCompany { get; }
        string AssemblyVersion { get; }
    }
}
