/*
 * Builds the list of cargo cards for one city type, two cards per list row.
 * GameModels.cargo.CallList supplies the cargo per city type through a callback, and the rows are
 * built inside that callback. Input is locked when the request starts and unlocked only after the
 * callback has built every row. The fields are scratch variables reused for each row.
 */
#pragma warning disable 219
public class MapInfoCargoListController : BaseList {
    UIListItemContainer item;
    MapInfoCargoItemController mapInfoCargoItemController;
    UnityEngine.Transform cargoCard0;
    UnityEngine.Transform cargoCard1;
    CargoModel.Cargo cargo;
    public virtual void ListSet(SpotModel.CityType cityType) {
        base.ListSet();
        UIManager.instance.LockInput();
        GameModels.cargo.CallList(new CallableAction<System.Collections.Generic.Dictionary<SpotModel.CityType, System.Collections.Generic.List<CargoModel.Cargo> >>(delegate(System.Collections.Generic.Dictionary<SpotModel.CityType, System.Collections.Generic.List<CargoModel.Cargo> > data) {
            // A city type with no entry in the dictionary shows an empty list.
            System.Collections.Generic.List<CargoModel.Cargo> cargos = data.ContainsKey(cityType) ? data[cityType] : new System.Collections.Generic.List<CargoModel.Cargo>();
            int cargosLength = cargos.Count;
            for (int i = 0; i < cargosLength; i++) {
                // At each even index that has a partner, one row holds card i at y 7.5 and card i
                // + 1 at y -7.5. With 5 cargos, i = 0 builds cards 0 and 1, i = 2 builds cards 2
                // and 3, and i = 4 is left to the block below.
                if (i % 2 == 0 && i < cargosLength - 1) {
                    // i
                    item = ((UIListItemContainer)(list.CreateItem(listItem)));
                    cargoCard0 = item.transform.Find("CargoCard0");
                    cargoCard0.transform.localPosition = new UnityEngine.Vector3(0, 7.5f, 0);
                    cargo = cargos[i];
                    mapInfoCargoItemController = (MapInfoCargoItemController)cargoCard0.transform.Find("MapInfoCargoItemController").GetComponent("MapInfoCargoItemController");
                    mapInfoCargoItemController.ItemSet(cargo);
                    cargoCard1 = item.transform.Find("CargoCard1");
                    cargoCard1.transform.localPosition = new UnityEngine.Vector3(0, -7.5f, 0);
                    // i + 1
                    cargo = cargos[i + 1];
                    mapInfoCargoItemController = (MapInfoCargoItemController)cargoCard1.transform.Find("MapInfoCargoItemController").GetComponent("MapInfoCargoItemController");
                    mapInfoCargoItemController.ItemSet(cargo);
                }
                // if list end
                if (i == cargosLength - 1 && cargosLength % 2 != 0) {
                    // i
                    item = ((UIListItemContainer)(list.CreateItem(listItem)));
                    // i + 0
                    cargoCard0 = item.transform.Find("CargoCard0");
                    cargoCard0.transform.localPosition = new UnityEngine.Vector3(0, 7.5f, 0);
                    cargo = cargos[i];
                    mapInfoCargoItemController = (MapInfoCargoItemController)cargoCard0.transform.Find("MapInfoCargoItemController").GetComponent("MapInfoCargoItemController");
                    mapInfoCargoItemController.ItemSet(cargo);
                    cargoCard1 = item.transform.Find("CargoCard1");
                    cargoCard1.transform.localPosition = new UnityEngine.Vector3(0, 7.5f, 20);
                }
            }
            UIManager.instance.UnlockInput();
        }));
    }
    public virtual void Main() {}
}
