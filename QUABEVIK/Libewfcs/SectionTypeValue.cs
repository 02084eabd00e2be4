namespace QUABEVIK.Libewfcs
{
    enum SectionTypeValue
    {
        // Section names that the lookup doesn't know get this default value.
        Unknown,
        Header,
        Volume,
        Table,
        Next,
        Done,
        Header2,
        Disk,
        Data,
        Sectors,
        Table2,
        LTree,
        Digest,
        Hash
    }
}
