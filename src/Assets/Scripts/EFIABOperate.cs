using UnityEngine;
using CustomPlugins;

internal static class EFIABOperate
{
	internal static void PurchaseDiamond (EFIABOperate.IRequest request)
	{
		request.Done (true);
	}

	internal interface IRequest {
		string itemId { get; }

		void Done (bool result);
	}
}
