// The scene table's shop part: the heart and coin windows that list products (the heart exchange,
// the not-enough-hearts window with its countdown, the coin shop), each with one item a product row.
// The other heart and coin windows hold only their component and are made by the engine.
using UnityEngine;

public static partial class SceneTable
{
	static void RegisterShop()
	{
		Engine.Scenes["HeartInSufficientWindow"] = () => StaminaItems(Root<HeartInSufficientWindow>());
		Engine.Scenes["ExchangeHeartWindow"] = () => StaminaItems(Root<ExchangeHeartWindow>());
		Engine.Scenes["BuyCoinWindow"] = () =>
		{
			var window = Root<BuyCoinWindow>();
			GameObject digit = Digit(window.transform);
			for(int i = 0; i < 3; i++)
			{
				var item = Add<PurchaseItem>(window.transform, "item" + i);
				(item.Price = Add<NumberImage>(item.transform, "Price")).numberSpritePrefab = digit;
				(item.Quantity = Add<NumberImage>(item.transform, "Quantity")).numberSpritePrefab = digit;
			}
		};
	}

	static void StaminaItems(Component window)
	{
		GameObject digit = Digit(window.transform);
		for(int i = 0; i < 3; i++)
		{
			var item = Add<StaminaItem>(window.transform, "item" + i);
			(item.Price = Add<NumberImage>(item.transform, "Price")).numberSpritePrefab = digit;
			(item.Quantity = Add<NumberImage>(item.transform, "Quantity")).numberSpritePrefab = digit;
		}
	}

	// The digit sprite that NumberImage clones, kept in an inactive holder under a scene root.
	static GameObject Digit(Transform window)
	{
		Transform prefabs = Holder("Prefabs");
		prefabs.parent = window;
		return Add<UISprite>(prefabs, "NumberSprite").gameObject;
	}
}
