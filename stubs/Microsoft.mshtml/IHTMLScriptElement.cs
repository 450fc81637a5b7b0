// Stand-in for mshtml.IHTMLScriptElement of the MSHTML interop assembly (Microsoft.mshtml.dll): the COM interface of a
// <script> element of the Internet Explorer engine, declared as the dispatch interface (properties called by DISPID).
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [Guid("3050F28B-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLScriptElement
    {
        [DispId(1006)]
        string text { get; set; }

        [DispId(1009)]
        string type { get; set; }
    }
}
