/*
 * Serializable receipt-verification reply with a numeric status, detail, message, a count and a
 * Product list. ToString prints a header and one line per field, then the text of every product,
 * and it skips the list when it is null.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using IapResponse;

namespace IapVerifyReceipt
{
	[Serializable]
	public class VerifyReceipt
	{
		public int status;

		public string detail;

		public string message;

		public int count;

		public List<Product> product;

		public string ToString()
		{
			var sb = new StringBuilder("[VerifyReceipt]\n");
			sb.Append("status: " + status + "\n");
			sb.Append("detail: " + detail + "\n");
			sb.Append("message: " + message + "\n");
			sb.Append("count: " + count + "\n");
			if (product != null)
			{
				foreach (var item in product)
				{
					sb.Append(item.ToString());
				}
			}
			return sb.ToString();
		}
	}
}
