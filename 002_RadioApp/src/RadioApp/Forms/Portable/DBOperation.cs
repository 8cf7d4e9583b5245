/*
 * Caches media items, the single application record and feed sources in SQLite tables through the
 * connection that GenericService hands out. Readers return an empty array, null or an empty
 * sequence when there is no connection or a query throws, so callers get no exception. Each public
 * upsert runs its internal worker. If SQLite reports a missing column, meaning the stored table
 * doesn't match the model, the upsert drops that table and runs the worker once more. DropTable
 * removes all three tables.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using System.Net.Http;
using System.Linq;
using RadioWebApp.Models;
using System.Collections.Generic;

namespace RadioApp.Forms.Portable
{
	public class DBOperation
	{

		/// <summary>
		/// Inserts go through InsertOrReplaceAsync one row at a time, so a row whose primary key
		/// already exists is overwritten. The update set goes through a single UpdateAllAsync call.
		/// Either argument may be null and is then skipped. Exceptions propagate to
		/// UpsertMediaItemsDB.
		/// </summary>
		static async Task UpsertMediaItemsDBInternal (IEnumerable<MediaItem> insert, IEnumerable<MediaItem> update)
		{
			var conn = await GetConnection ();
			int rowsAffected = 0;
			if (conn != null) {
				if (insert != null) {
					foreach (var item in insert) {
						// The sum of rows affected is collected in rowsAffected but never read or
						// returned.
						rowsAffected += await conn.InsertOrReplaceAsync (item);
					}
				}
				if (update != null) {
					await conn.UpdateAllAsync (update);
				}
			}

		}

		public static async Task UpsertMediaItemsDB (IEnumerable<MediaItem> insert, IEnumerable<MediaItem> update)
		{
			try {
				await UpsertMediaItemsDBInternal (insert, update);
			} catch (SQLiteException ex) {
				// Only the missing-column error gets the drop-and-retry. Any other SQLiteException
				// is caught by this clause and goes no further, because the general catch below
				// never sees it. If the retry fails too, that exception goes to ReportException
				// and there is no third attempt.
				if (ex.Message.Contains ("has no column")) {
					try {
						var currentConnection = await GetConnection ();

						await currentConnection?.DropTableAsync<MediaItem> ();

						await UpsertMediaItemsDBInternal (insert, update);
					} catch (Exception ex2) {

						ReportException (ex2);
					} 
				}
			} catch (Exception ex) {
				ReportException (ex);
			}
		}

		public static async Task<MediaItem[]> GetMediaItemsDB ()
		{
			var cachedEntries = new List<MediaItem> ();
			try {
				var currentConnection = await GetConnection ();

				if (currentConnection != null) {
					cachedEntries = await currentConnection.Table<MediaItem> ().ToListAsync ();
				}
			} catch (Exception ex) {

				ReportException (ex);
			}

			return cachedEntries.ToArray ();
		}


		public static async Task<RadioWebApp.Models.Application> GetApplication ()
		{

			RadioWebApp.Models.Application cachedApp = null;

			try {
				var currentConnection = await GetConnection ();

				if (currentConnection != null) {
					var results = await currentConnection.Table<RadioWebApp.Models.Application> ().ToListAsync ();
					if (results != null && results.Any ()) {
						// Only the first row is returned; any further rows are ignored.
						cachedApp = results [0];
					}
				}
			} catch (Exception ex) {

				ReportException (ex);
			}

			return cachedApp;
		}

		static async Task UpsertApplicationInternal (RadioWebApp.Models.Application app)
		{

			var currentConnection = await GetConnection ();


			await currentConnection?.InsertOrReplaceAsync (app);
		}


		public static async Task UpsertApplication (RadioWebApp.Models.Application app)
		{

			try {
				await UpsertApplicationInternal (app);
			} catch (SQLiteException ex) {
				if (ex.Message.Contains ("has no column")) {
					try {
						var currentConnection = await GetConnection ();

						await currentConnection.DropTableAsync<RadioWebApp.Models.Application> ();

						await UpsertApplicationInternal (app);
					} catch (Exception ex2) {
						ReportException (ex2);
					} 
				}} catch (Exception ex) {
				ReportException (ex);
			}

		}


		public static async Task<IEnumerable<RadioWebApp.Models.FeedSource>> GetFeeds ()
		{

			IEnumerable<RadioWebApp.Models.FeedSource> cachedFeeds = new RadioWebApp.Models.FeedSource[0];
			try {
				var currentConnection = await GetConnection ();

				if (currentConnection != null) {
					cachedFeeds = await currentConnection.Table<RadioWebApp.Models.FeedSource> ().ToListAsync ();
				}
			} catch (Exception ex) {

				ReportException (ex);
			}

			return cachedFeeds;
		}

		static async Task UpsertFeedsInternal (IEnumerable<RadioWebApp.Models.FeedSource> feeds)
		{
			var conn = await GetConnection ();
			// Each feed is written with InsertOrReplaceAsync, replacing a stored feed with the
			// same primary key. Stored feeds absent from the argument are left in place.
			if (conn != null)
				foreach (var feed in feeds)
				await conn?.InsertOrReplaceAsync (feed);
		}


		public static async Task UpsertFeeds (IEnumerable<RadioWebApp.Models.FeedSource> feeds)
		{

			try {
				await UpsertFeedsInternal (feeds);
			} catch (SQLiteException ex) {
				if (ex.Message.Contains ("has no column")) {
					try {
						var currentConnection = await GetConnection ();

						await currentConnection?.DropTableAsync<RadioWebApp.Models.FeedSource> ();

						await UpsertFeedsInternal (feeds);
					} catch (Exception ex2) {
						ReportException (ex2);
					} 
				}} catch (Exception ex) {
				ReportException (ex);
			}

		}

		/// <summary>
		/// Drops the media item, application and feed tables in that order. If one drop throws, the
		/// remaining drops are skipped and the exception goes to ReportException.
		/// </summary>
		public static async System.Threading.Tasks.Task DropTable ()
		{

			try {
				var currentConnection = await GetConnection ();

				if (currentConnection != null) {


					await currentConnection.DropTableAsync<MediaItem> ();

					await currentConnection.DropTableAsync<RadioWebApp.Models.Application> ();
					await currentConnection.DropTableAsync<RadioWebApp.Models.FeedSource> ();

				}
			} catch (Exception ex) {
				ReportException (ex);
			}
		}


		/// <summary>
		/// Readers and most writers here check for a null connection and then skip their work.
		/// </summary>
		static async Task<SQLiteAsyncConnection> GetConnection ()
		{
			return await RadioApp.GenericService.GetConnection ();
		}

		public static void ReportException (Exception ex)
		{
		}

	}
}
