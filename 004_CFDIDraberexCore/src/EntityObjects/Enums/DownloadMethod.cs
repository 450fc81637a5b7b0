/*
 * Names two download methods: scraping web pages or calling a web service.
 */
namespace CFDI.Draberex.Core.EntityObjects.Enums
{
    public enum DownloadMethod
    {
        WebScraping,
        WebService
    }
}
