// Stand-in for the Z-Unity-SDK (Zendesk, global namespace): UnityZDK keeps the help-centre content and the user's
// tickets in the data folder's zendesk.json (Application.persistentDataPath + "/zendesk.json"); when that file is
// absent the content is a built-in minimal set (one category, one section, one article) and no tickets, and the
// file is written the first time a ticket is created or updated. Answers come on the next frame, as from a server;
// every call is recorded in UnityZDK.requests. No Zendesk server is asked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class UnityZDK : MonoBehaviour
{
	/// <summary>Every call, in order: ("Init"|"FetchTicketList"|"CreateNewTicket"|"UpdateTicket", ticket id, subject, body).</summary>
	public static readonly List<(string call, string ticketId, string subject, string body)> requests = new List<(string, string, string, string)>();

	public static string FilePath => Path.Combine(Application.persistentDataPath, "zendesk.json");

	ZDKHelpCenter helpCenter;

	public ZDKHelpCenter HelpCenter => helpCenter ?? (helpCenter = new ZDKHelpCenter(this));

	public long UserZendeskId => ZendeskStore.Load().userId;

	public void FetchTicketList(Action<ZDKTicket> onTicket)
	{
		requests.Add(("FetchTicketList", null, null, null));
		StartCoroutine(NextFrame(() =>
		{
			var store = ZendeskStore.Load();
			if (onTicket == null) return;
			foreach (var t in store.tickets) onTicket(t.ToTicket());
		}));
	}

	public void CreateNewTicket(string subject, string body, Action<bool> callback)
	{
		requests.Add(("CreateNewTicket", null, subject, body));
		StartCoroutine(NextFrame(() =>
		{
			var store = ZendeskStore.Load();
			int next = store.tickets.Select(t => int.TryParse(t.id, out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
			var ticket = new ZendeskStore.StoredTicket { id = next.ToString(), subject = subject, dateUpdated = DateTime.Now };
			ticket.comments.Add(new ZDKComment { body = body, author_id = store.userId });
			store.tickets.Add(ticket);
			store.Save();
			callback?.Invoke(true);
		}));
	}

	public void UpdateTicket(string ticketId, string body, Action<bool> callback)
	{
		requests.Add(("UpdateTicket", ticketId, null, body));
		StartCoroutine(NextFrame(() =>
		{
			var store = ZendeskStore.Load();
			var ticket = store.tickets.FirstOrDefault(t => t.id == ticketId);
			if (ticket != null)
			{
				ticket.comments.Add(new ZDKComment { body = body, author_id = store.userId });
				ticket.dateUpdated = DateTime.Now;
				store.Save();
			}
			callback?.Invoke(ticket != null);
		}));
	}

	internal static IEnumerator NextFrame(Action answer)
	{
		yield return null;
		answer();
	}
}

public class ZDKHelpCenter
{
	readonly UnityZDK owner;
	List<ZDKCategory> categories = new List<ZDKCategory>();
	List<ZDKSection> sections = new List<ZDKSection>();
	List<ZDKArticle> articles = new List<ZDKArticle>();

	internal ZDKHelpCenter(UnityZDK owner)
	{
		this.owner = owner;
	}

	/// <summary>True once Init has loaded the content.</summary>
	public bool Initialized { get; private set; }

	public void Init(Action onInitialized)
	{
		UnityZDK.requests.Add(("Init", null, null, null));
		owner.StartCoroutine(UnityZDK.NextFrame(() =>
		{
			var store = ZendeskStore.Load();
			categories = store.categories;
			sections = store.sections;
			articles = store.articles;
			Initialized = true;
			onInitialized?.Invoke();
		}));
	}

	public List<ZDKCategory> GetCategories()
	{
		return new List<ZDKCategory>(categories);
	}

	/// <summary>The sections of that category, or all of them when categoryId is null.</summary>
	public List<ZDKSection> GetSections(string categoryId)
	{
		return sections.Where(s => categoryId == null || s.categoryId == categoryId).ToList();
	}

	/// <summary>The articles of that section, or all of them when sectionId is null.</summary>
	public List<ZDKArticle> GetArticles(string sectionId)
	{
		return articles.Where(a => sectionId == null || a.sectionId == sectionId).ToList();
	}
}

/// <summary>The contents of zendesk.json (or the built-in set when it is absent).</summary>
internal class ZendeskStore
{
	public long userId = 1000;
	public List<ZDKCategory> categories;
	public List<ZDKSection> sections;
	public List<ZDKArticle> articles;
	public List<StoredTicket> tickets;

	internal class StoredTicket
	{
		public string id;
		public string subject;
		public DateTime dateUpdated;
		public List<ZDKComment> comments = new List<ZDKComment>();

		public ZDKTicket ToTicket()
		{
			return new ZDKTicket { id = id, dateUpdated = dateUpdated, comments = comments.Select(c => new ZDKComment { body = c.body, author_id = c.author_id }).ToList() };
		}
	}

	public static ZendeskStore Load()
	{
		var store = File.Exists(UnityZDK.FilePath) ? JsonConvert.DeserializeObject<ZendeskStore>(File.ReadAllText(UnityZDK.FilePath)) ?? new ZendeskStore() : new ZendeskStore();
		if (store.categories == null && store.sections == null && store.articles == null)
		{
			store.categories = new List<ZDKCategory> { new ZDKCategory { id = "1", name = "General" } };
			store.sections = new List<ZDKSection> { new ZDKSection { id = "10", categoryId = "1", name = "Frequently asked questions" } };
			store.articles = new List<ZDKArticle>
			{
				new ZDKArticle
				{
					sectionId = "10",
					articleTitle = "How do I contact support?",
					articleName = "How do I contact support?",
					articleBody = "<p>Open the Tickets tab and send us a message.</p><p>We answer within two working days.</p>"
				}
			};
		}
		store.categories = store.categories ?? new List<ZDKCategory>();
		store.sections = store.sections ?? new List<ZDKSection>();
		store.articles = store.articles ?? new List<ZDKArticle>();
		store.tickets = store.tickets ?? new List<StoredTicket>();
		return store;
	}

	public void Save()
	{
		File.WriteAllText(UnityZDK.FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
	}
}
