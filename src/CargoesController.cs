using UnityEngine;

/// <summary>
/// CargoesScene: the cargo catalogue, one city type at a time; each city type's button calls its
/// own method by name.
/// </summary>
[System.Serializable]
public class CargoesController : MonoBehaviour {
	public MapInfoCargoListController mapInfoCargoListController;

	public virtual void Start () {
		// The catalogue opens on the first city type.
		this.mapInfoCargoListController.ListSet(SpotModel.CityType.FARMING);
	}

	public virtual void CityTypeSelect ( SpotModel.CityType cityType ) {
		SoundManager.SE("select");
		this.mapInfoCargoListController.ListSet(cityType);
	}

	public virtual void FarmingButtonTap () { this.CityTypeSelect(SpotModel.CityType.FARMING); }
	public virtual void EducationalButtonTap () { this.CityTypeSelect(SpotModel.CityType.EDUCATIONAL); }
	public virtual void BusinessButtonTap () { this.CityTypeSelect(SpotModel.CityType.BUSINESS); }
	public virtual void FishButtonTap () { this.CityTypeSelect(SpotModel.CityType.FISH); }
	public virtual void WoodButtonTap () { this.CityTypeSelect(SpotModel.CityType.WOOD); }
	public virtual void HousingButtonTap () { this.CityTypeSelect(SpotModel.CityType.HOUSING); }
	public virtual void PlantButtonTap () { this.CityTypeSelect(SpotModel.CityType.PLANT); }
	public virtual void SuppliesButtonTap () { this.CityTypeSelect(SpotModel.CityType.SUPPLIES); }
	public virtual void LeisureButtonTap () { this.CityTypeSelect(SpotModel.CityType.LEISURE); }

	public virtual void BackToOfficeButtonTap () {
		SoundManager.SE("cancel_back");
		SceneController.CargoesToOffice();
	}

	public virtual void Main () {}
}
