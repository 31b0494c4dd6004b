/*
 * Shows a cargo's image on its cargo card, which is this object's parent. ItemSet replaces any
 * sprites under the card's Image child with the one for the cargo's id, at 0.4 scale. OnEnable
 * redraws the stored cargo, so a reactivated card keeps its image. Tapping only plays a sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MapInfoCargoItemController : MonoBehaviour
{
	private Transform cargoCard;

	private Transform image;

	private CargoModel.Cargo itemData;

	public virtual void OnEnable()
	{
		if (!RuntimeServices.EqualityOperator(itemData, null))
		{
			ItemSet(itemData);
		}
	}

	public virtual void ItemSet(CargoModel.Cargo cargo)
	{
		itemData = cargo;
		cargoCard = transform.parent.transform;
		image = cargoCard.transform.Find("Image");
		int id = cargo.id;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(image.transform);
		while (enumerator.MoveNext())
		{
			Transform child = (Transform)enumerator.Current;
			UnityEngine.Object.Destroy(child.gameObject);
			UnityRuntimeServices.Update(enumerator, child);
		}
		GameObject sprite = GameObjectUtil.InstantiateSpriteFromPath("Images/Cargoes/" + id, new Vector3(0f, 0f, 0f), image.transform, "GUI");
		sprite.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
	}

	public virtual void SelectButtonTap()
	{
		SoundManager.SE("select");
	}

	public virtual void Main()
	{
	}
}
