/*
 * Serializable record of one store transaction: product id, transaction id, receipt, error text
 * and TransactionStatus, each held in a settable property. ToString lists all five for logging.
 */
using System;
using UnityEngine;

namespace QuameVio.Frameworks
{
	[System.Serializable]
	public class TransactionInfo 
	{
		#region Public Methods
		public TransactionInfo()
		{
		}

		/// <summary>
		/// Stores each argument as given, with no checks, so null values stay null.
		/// </summary>
		public TransactionInfo(string productId, string transactionId, string receipt, string error, TransactionStatus status)
		{
			this.productId = productId;
			this.transactionId = transactionId;
			this.receipt = receipt;
			this.error = error;
			this.status = status;
		}

		public string productId { get; set; }

		public string transactionId { get; set; }

		public string receipt { get; set; }

		public string error { get; set; }
		
		public TransactionStatus status { get; set; }

		public override string ToString ()
		{
			return string.Format ("[TransactionInfo: ProductId={0}, TransactionId={1}, Receipt={2}, error={3}, status={4}", productId, transactionId, receipt, error, status);
		}
		#endregion
	}
}
