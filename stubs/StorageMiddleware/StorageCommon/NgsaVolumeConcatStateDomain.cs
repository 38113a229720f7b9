// Stand-in for the storage driver middleware (a device): see README.md, Stand-ins.
namespace StorageCommon
{
    public enum NgsaVolumeConcatStateDomain
    {
        None,
        Concatenated,
        DegradedConcatenated
    }
}
