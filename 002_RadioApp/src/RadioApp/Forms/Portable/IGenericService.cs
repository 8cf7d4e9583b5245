/*
 * Contract that gathers unrelated platform calls: ads, rating page, analytics reporting, RSS
 * parsing into MediaItem arrays, link sharing, an async SQLite connection, a network check and the
 * current locale.
 */
using System;
using System.Threading.Tasks;
using System.Globalization;
using SQLite;
using RadioWebApp.Models;

namespace RadioApp.Forms.Portable
{
	public interface IGenericService
	{
		void ShowInterstitialAd();
		void OpenRatingPage ();
		void ReportPageLoadGA(string pageName);
		void InitializeGA();
		/// <summary>
		/// Two overloads take either an Exception or a string, and fatal defaults to false.
		/// </summary>
		void ReportException(Exception ex, bool fatal=false);
		void ReportException(String ex, bool fatal=false);
		string GetCurrentAppVersion();
		Task<MediaItem[]> ParseRSS (Uri url, MediaItem root, FeedSource feed);
		Task ShareLink (string url, string message = null, string title = null);
		/// <summary>
		/// Callers await the task to get the connection before running queries.
		/// </summary>
		Task<SQLiteAsyncConnection> GetConnection ();
		bool IsNetworkAvailable();
		CultureInfo GetCurrentCultureInfo ();
		void SetLocale (CultureInfo ci);
	}
}
