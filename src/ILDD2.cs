/*
 * Declares a dual COM interface with a fixed GUID, so COM clients can call four operations that
 * all take string arguments: three return strings and one sets configuration values.
 */
using NLog;
using System;
using System.Runtime.InteropServices;

namespace AxLDD2
{
    [ComVisible(true)]
    [Guid("A0000003-B003-C003-D003-F00000000003")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ILDD2
    {
        string addDocs(String path2XmlData);

        string getDocsStatuses(String unp, String date);

        string getAccountHistory(String unp, String account, String currency, String dateFrom, String dateTo);

        void setupConfig(String propertyKey, String propertyValue);
    }
}
