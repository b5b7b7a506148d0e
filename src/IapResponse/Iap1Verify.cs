/*
 * Serializable data holders for an in-app purchase verification reply and for an error reply, with
 * public fields a serializer can fill by name. Response wraps a Result, which carries message,
 * code, transaction id, receipt, a count and a list of Product entries. Status and Error are flat.
 * Each ToString writes a bracketed type header, then one "name: value" line per field, and appends
 * the text of any child objects.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.UI;



namespace IapResponse
{
	[Serializable]
	public class Status
	{
		public string code;

		public string message;

		public string ToString()
		{
			var sb = new StringBuilder("[Status]\n");
			sb.Append("code: " + code + "\n");
			sb.Append("message: " + message + "\n");
			return sb.ToString();
		}
	}

	[Serializable]
	public class Result
	{
		public string message;

		public string code;

		public string txid;

		public string receipt;

		public int count;

		public List<Product> product;

		public string ToString()
		{
			var sb = new StringBuilder("[Result]\n");
			sb.Append("message: " + message + "\n");
			sb.Append("code: " + code + "\n");
			sb.Append("txid: " + txid + "\n");
			sb.Append("receipt: " + receipt + "\n");
			sb.Append("count: " + count + "\n");
			// A null product list prints no product lines instead of throwing, and each product
			// adds its own ToString text.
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

	[Serializable]
	public class Response
	{
		public string api_version;

		public string identifier;

		public string method;

		public Result result;

		public string ToString()
		{
			var sb = new StringBuilder("[Response]\n");
			sb.Append("api_version: " + api_version + "\n");
			sb.Append("identifier: " + identifier + "\n");
			sb.Append("method: " + method + "\n");
			// Result is optional, and when present its block follows a blank line.
			if (result != null)
			{
				sb.Append("\n" + result.ToString());
			}
			return sb.ToString();
		}
	}

		
}



namespace IapError
{
	[Serializable]
	public class Error
	{
		public string requestId;

		public string errorCode;

		public string errorMessage;

		public string ToString()
		{
			var sb = new StringBuilder("[Error]\n");
			sb.Append("requestId: " + requestId + "\n");
			sb.Append("errorCode: " + errorCode + "\n");
			sb.Append("errorMessage: " + errorMessage + "\n");
			return sb.ToString();
		}
	}
}
