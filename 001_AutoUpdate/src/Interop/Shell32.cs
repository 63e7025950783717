// The two COM interfaces of the Windows shell ("Microsoft Shell Controls And Automation", shldisp.idl)
// that ZipFile.UnZip casts Shell.Application's NameSpace(...) result to. Declared by hand, in vtable
// order up to the members called, because a COM reference can't be resolved when building on Linux.
namespace Shell32
{
    using System.Collections;
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [TypeLibType(4160)]
    public interface Folder
    {
        [DispId(0)]
        string Title { get; }

        [DispId(0x60020001)]
        object Application { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(0x60020002)]
        object Parent { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(0x60020003)]
        Folder ParentFolder { get; }

        [DispId(0x60020004)]
        FolderItems Items();

        [DispId(0x60020005)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object ParseName(string bName);

        [DispId(0x60020006)]
        void NewFolder(string bName, object vOptions);

        [DispId(0x60020007)]
        void MoveHere(object vItem, object vOptions);

        [DispId(0x60020008)]
        void CopyHere(object vItem, object vOptions);
    }

    [ComImport]
    [Guid("744129E0-CBE5-11CE-8350-444553540000")]
    [TypeLibType(4160)]
    public interface FolderItems : IEnumerable
    {
        [DispId(0x60020000)]
        int Count { get; }

        [DispId(0x60020001)]
        object Application { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(0x60020002)]
        object Parent { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(0x60020003)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Item(object index);

        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
