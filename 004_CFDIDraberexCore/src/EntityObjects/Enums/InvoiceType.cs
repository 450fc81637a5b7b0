/*
 * Four enums naming log severity, invoice direction, notification kind and process stage; none
 * carries behaviour.
 */
namespace CFDI.Draberex.Core.EntityObjects.Enums
{
    public enum eLogType
    {
        /// <summary>
        /// Explicit values keep these integer codes fixed even if the members are reordered.
        /// </summary>
        Undefined = 0,
        Information = 1,
        Warning = 2,
        Error = 3
    }

    public enum InvoiceType
    {
        Emited,
        Received,
        All
    }

    public enum NotificationType
    {
        None,
        DataError,
        SquareError,
        Information
    }

    public enum ProcessStep
    {
        InitializatingProcess,
        DownloadingMetadata,
        GettingMissingInvoices,
        DownloadingMissingInvoices,
        SendingPeriodRequests,
        ValidatingMissingInvoices,
        FinishingProcess,
        SendingNotifications,
        AbortingExecution,
        CatchingUncaughedException,
        RetryingDownload,
        /// <summary>
        /// Set to 99, apart from the other steps, which run from 0 to 10.
        /// </summary>
        UnknownStep = 99
    }
}
