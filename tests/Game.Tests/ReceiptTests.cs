// The store's receipt records print their dumps.
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Builds the receipt records directly, without the Game base, and compares their ToString text
	/// exactly.
	/// </summary>
	public class ReceiptTests
	{
		[Fact]
		public void ResponseDumpHoldsResultAndProducts()
		{
			var response = new IapResponse.Response { api_version = "1", identifier = "id", method = "verify",
				result = new IapResponse.Result { code = "0", txid = "tx", count = 1, product = new List<IapResponse.Product> { new IapResponse.Product { productId = "gem_01" } } } };
			// Each record prints a bracketed header, then one "name: value" line per field. A null
			// string prints as nothing after the colon. A blank line comes before the nested
			// [Result], and each product adds its own [Product] block.
			Assert.Equal("[Response]\napi_version: 1\nidentifier: id\nmethod: verify\n\n[Result]\nmessage: \ncode: 0\ntxid: tx\nreceipt: \ncount: 1\n[Product]\nproductId: gem_01\n", response.ToString());
			// When result is null, the dump ends after the Response's own three fields.
			Assert.Equal("[Response]\napi_version: \nidentifier: \nmethod: \n", new IapResponse.Response().ToString());
		}

		[Fact]
		public void StatusErrorAndVerifyReceiptDumps()
		{
			Assert.Equal("[Status]\ncode: 200\nmessage: \n", new IapResponse.Status { code = "200" }.ToString());
			Assert.Equal("[Error]\nrequestId: r\nerrorCode: \nerrorMessage: bad\n", new IapError.Error { requestId = "r", errorMessage = "bad" }.ToString());
			var receipt = new IapVerifyReceipt.VerifyReceipt { status = 0, count = 2,
				product = new List<IapVerifyReceipt.Product> { new IapVerifyReceipt.Product { productId = "gem_02" }, new IapVerifyReceipt.Product() } };
			// There is one [Product] block per list entry. A default product still prints its
			// header and an empty productId.
			Assert.Equal("[VerifyReceipt]\nstatus: 0\ndetail: \nmessage: \ncount: 2\n[Product]\nproductId: gem_02\n[Product]\nproductId: \n", receipt.ToString());
			// A null product list prints no [Product] block.
			Assert.Equal("[VerifyReceipt]\nstatus: 0\ndetail: \nmessage: \ncount: 0\n", new IapVerifyReceipt.VerifyReceipt().ToString());
		}
	}
}
