/*
 * Removes one element, found by its id, from an HTML string using HtmlAgilityPack, and returns the
 * document's markup serialized again.
 */
using HtmlAgilityPack;
using System;
using System.Text;

namespace CFDI.Draberex.Core.BusinessLayer.Helpers
{
    public class HtmlHelper
    {
        public static string RemoveNodeById(string htmlContent, string nodeId)
        {
            try
            {
                var htmlDoc = new HtmlDocument() { OptionDefaultStreamEncoding = Encoding.UTF8 };
                htmlDoc.LoadHtml(htmlContent);
                var nodeToRemove = htmlDoc.GetElementbyId(nodeId);
                // A missing id is not an error; the loaded document is then serialized with no
                // node removed.
                if (nodeToRemove != null)
                {
                    nodeToRemove.Remove();
                }
                return htmlDoc.DocumentNode.OuterHtml;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
