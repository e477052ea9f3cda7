/*
 * Declares the contracts for platform services that shared code resolves through Xamarin.Forms'
 * DependencyService, as TestPage2 does with IDownloadManager.
 */
using System;

namespace WelroBex
{
    public interface IClearWebViewCache
    {
        void ClearWebViewCache();
        string CookiesStartSync(string Url);
        void SavePdf(String filename, byte[] data);

    }

    public interface IDevice
    {
        string GetIdentifier();
    }

    public interface IDownloadManager
    {
        object CheckLatestFileVersion(string fileVersion, string apkVersion);
        /// <summary>
        /// TestPage2 passes the full link as url and the server-relative path as fileName, and
        /// ignores the returned bool.
        /// </summary>
        bool Download(string url, string fileName);
    }

    public interface IErrorLogManager
    {
        void WriteErrorLog(string FileName, string errmsg);
    }

    public interface INotificationService
    {
        void CallNotification(string title, string message);
    }

    public interface ISecurity
    {
        string Encrypt(string input, string salt, string pass);

        string Decrypt(string output, string salt, string pass);
    }
}
