// Stand-in for the Azure Mobile Services client (Microsoft.WindowsAzure.MobileServices), whose package
// and backend can't be had here. It does the service's work in the app's process: each table keeps in
// memory, for the run, the items inserted into it. Sign-in is a plain stand-in: it signs the local
// user in at once, without the provider's web page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MonoTouch.UIKit;

namespace Microsoft.WindowsAzure.MobileServices
{
	public class MobileServiceClient
	{
		readonly Dictionary<Type, object> tables = new Dictionary<Type, object> ();

		public MobileServiceClient (string applicationUrl, string applicationKey)
		{
		}

		// Set by the text host's `network off`: the service can't be reached.
		internal static bool Offline;

		public MobileServiceUser CurrentUser { get; set; }

		public MobileServiceTable<T> GetTable<T> ()
		{
			object table;
			if (!tables.TryGetValue (typeof (T), out table))
				tables [typeof (T)] = table = new MobileServiceTable<T> ();
			return (MobileServiceTable<T>)table;
		}
	}

	public class MobileServiceTable<T>
	{
		readonly List<T> items = new List<T> ();

		public Task InsertAsync (T instance)
		{
			if (MobileServiceClient.Offline)
				return Task.FromException (new HttpRequestException ("The service can't be reached"));
			items.Add (instance);
			return Task.CompletedTask;
		}

		public MobileServiceTableQuery<T> OrderByDescending<TKey> (Func<T, TKey> keySelector)
		{
			return new MobileServiceTableQuery<T> (items.OrderByDescending (keySelector));
		}
	}

	public class MobileServiceTableQuery<T>
	{
		readonly IEnumerable<T> items;

		internal MobileServiceTableQuery (IEnumerable<T> items)
		{
			this.items = items;
		}

		public MobileServiceTableQuery<T> Skip (int count)
		{
			return new MobileServiceTableQuery<T> (items.Skip (count));
		}

		public MobileServiceTableQuery<T> Take (int count)
		{
			return new MobileServiceTableQuery<T> (items.Take (count));
		}

		public Task<List<T>> ToListAsync ()
		{
			if (MobileServiceClient.Offline)
				return Task.FromException<List<T>> (new HttpRequestException ("The service can't be reached"));
			return Task.FromResult (items.ToList ());
		}
	}

	public class MobileServiceUser
	{
		public MobileServiceUser (string userId)
		{
			UserId = userId;
		}

		public string UserId { get; set; }
	}

	public enum MobileServiceAuthenticationProvider
	{
		Twitter,
		Facebook
	}

	public static class MobileServiceClientExtensions
	{
		public static Task<MobileServiceUser> LoginAsync (this MobileServiceClient client, UIViewController view, MobileServiceAuthenticationProvider provider)
		{
			client.CurrentUser = new MobileServiceUser (provider + ":" + Environment.UserName);
			return Task.FromResult (client.CurrentUser);
		}
	}

	public static class CurrentPlatform
	{
		// The real one only makes sure that the platform's assembly is loaded.
		public static void Init ()
		{
		}
	}
}
