// Stand-in for the platform SDK behind com.lanvenor.sdkproxy3.BaseProxy (init, sign-in, payment, toasts, sharing).
// It answers through the same callbacks as the SDK, sent to the "_SDKProxy3" object one frame later,
// for a local device account. Payments are refused (unpaid) unless a test sets PaymentAccepted; an accepted payment
// is announced to the order's payCallback URL (orderId, amount) as the payment platform does.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;

namespace com.lanvenor.sdkproxy3
{
	public static class BaseProxy
	{
		public static bool PaymentAccepted;

		static void Callback(string method, string json)
		{
			PlayerLoop.Delay(0f, delegate
			{
				GameObject o = GameObject.Find("/_SDKProxy3");
				if (o != null)
					o.SendMessage(method, json);
			});
		}

		public static int Init(string json)
		{
			Callback("CallbackInit", "{\"err\":0}");
			return 0;
		}

		public static int Login(string json)
		{
			Callback("CallbackLogin", "{\"errno\":0,\"data\":{\"access_token\":\"" + SystemInfo.deviceUniqueIdentifier + "\"}}");
			return 0;
		}

		public static int Exit(string json)
		{
			Callback("CallbackExit", "{\"which\":2}");
			return 0;
		}

		public static int Pay(string json)
		{
			if (PaymentAccepted)
			{
				JsonElement o = JsonDocument.Parse(json).RootElement;
				using (HttpClient http = new HttpClient())
					http.PostAsync(o.GetProperty("payCallback").GetString(), new FormUrlEncodedContent(new Dictionary<string, string> {
						{ "orderId", o.GetProperty("orderId").GetString() }, { "amount", o.GetProperty("amount").ToString() } })).Result.EnsureSuccessStatusCode();
			}
			Callback("CallbackPay", PaymentAccepted ? "{\"err\":0}" : "{\"err\":-1}");
			return 0;
		}

		public static int ExtraMethod(string json)
		{
			Callback("CallbackExtra", "{\"err\":0}");
			return 0;
		}

		public static string GetMetaData(string[] names)
		{
			return "{}";
		}

		public static void ShowToast(string text)
		{
			Debug.Log("Toast: " + text);
		}

		public static void Share(string text, string imagePath)
		{
			Debug.Log("Share: " + text + (string.IsNullOrEmpty(imagePath) ? "" : " [" + imagePath + "]"));
		}

		public static void RestartApplication()
		{
			PlayerLoop.RequestScene(null, 0);
		}
	}
}
