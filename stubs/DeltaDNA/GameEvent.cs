// Stand-in for the deltaDNA SDK events (namespace DeltaDNA): GameEvent holds a name and its parameters,
// Transaction is a GameEvent with the products received and spent, Product lists items and currencies.
using System.Collections.Generic;

namespace DeltaDNA
{
	public class GameEvent
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public GameEvent(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public GameEvent AddParam(string key, object value)
		{
			parameters[key] = value;
			return this;
		}

		/// <summary>{"eventName": name, "eventParams": {key: value, ...}} (a copy).</summary>
		public Dictionary<string, object> AsDictionary()
		{
			return new Dictionary<string, object>
			{
				{ "eventName", Name },
				{ "eventParams", new Dictionary<string, object>(parameters) }
			};
		}
	}

	public class Transaction : GameEvent
	{
		public Transaction(string name, string type, Product productsReceived, Product productsSpent) : base("transaction")
		{
			AddParam("transactionName", name);
			AddParam("transactionType", type);
			AddParam("productsReceived", productsReceived.AsDictionary());
			AddParam("productsSpent", productsSpent.AsDictionary());
		}

		public Transaction SetProductId(string productId)
		{
			AddParam("productID", productId);
			return this;
		}

		public Transaction SetServer(string server)
		{
			AddParam("transactionServer", server);
			return this;
		}
	}

	public class Product
	{
		readonly List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
		readonly List<Dictionary<string, object>> virtualCurrencies = new List<Dictionary<string, object>>();
		Dictionary<string, object> realCurrency;

		public Product AddItem(string name, string type, int amount)
		{
			// Each item is stored flat here, unlike the deltaDNA SDK, which wraps it under an
			// "item" key in the items list.
			items.Add(new Dictionary<string, object> { { "itemName", name }, { "itemType", type }, { "itemAmount", amount } });
			return this;
		}

		public Product AddVirtualCurrency(string name, string type, int amount)
		{
			// Stored flat here, unlike the SDK, which wraps each one under a "virtualCurrency"
			// key.
			virtualCurrencies.Add(new Dictionary<string, object> { { "virtualCurrencyName", name }, { "virtualCurrencyType", type }, { "virtualCurrencyAmount", amount } });
			return this;
		}

		/// <summary>Amount in the currency's smallest unit (cents, pence).</summary>
		public Product SetRealCurrency(string type, int amount)
		{
			realCurrency = new Dictionary<string, object> { { "realCurrencyType", type }, { "realCurrencyAmount", amount } };
			return this;
		}

		internal Dictionary<string, object> AsDictionary()
		{
			var d = new Dictionary<string, object>();
			if (items.Count > 0) d["items"] = items;
			if (virtualCurrencies.Count > 0) d["virtualCurrencies"] = virtualCurrencies;
			if (realCurrency != null) d["realCurrency"] = realCurrency;
			return d;
		}
	}
}
