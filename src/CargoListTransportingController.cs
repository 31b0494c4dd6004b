/*
 * Fills a list with one row per cargo task of the quest linked to a shipping. Each row totals that
 * cargo id's counts across the shipping's cargo entries. Input is locked while the quest is
 * fetched and unlocked only inside the callback, after all rows are created.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class CargoListTransportingController : BaseList
{
	private UIListItemContainer item;
	private DetailCargoItemController detailCargoItemController;
	
	public virtual void ListSet(ShippingModel.Shipping shipping)
	{
		base.ListSet();
		
		UIManager.instance.LockInput();
		ShippingToQuest.GetActiveQuest(shipping, new CallableAction<QuestModel.ActiveQuest>(delegate(QuestModel.ActiveQuest activeQuest)
		{
			List<Hashtable> cargoes = new List<Hashtable>();
			int cnt = activeQuest.cargoes_task.Count;
			int i = 0;
			while(i < cnt)
			{
				int id = activeQuest.cargoes_task[i].id;
				int rest = activeQuest.cargoes_task[i].rest;
				bool finish_flag = activeQuest.cargoes_task[i].finish_flag;
				int surplus = activeQuest.cargoes[id];
				
				int spot = 0;
				int num = 0;
				int weight = 0;
				List<ShippingModel.ShippingCargo> shippingCargoes = shipping.cargoes;
				// num sums every entry with a matching id, while spot and weight take the last
				// match. For example, entries for id 3 with num 2 and num 5 give num 7.
				for(int k=0; k < shippingCargoes.Count; k = checked(k+1))
				{
					if(id == shippingCargoes[k].id)
					{
						spot = shippingCargoes[k].spot;
						num = checked(num + shippingCargoes[k].num);
						weight = shippingCargoes[k].weight;
					}
				}
				// A task whose id has no cargo in this shipping gets no row.
				if(num > 0)
				{
					Hashtable cargo = new Hashtable(){{"spot", spot}, {"id", id}, {"num", num}, {"weight", weight}};
					cargoes.Add(cargo);
				}
				i = checked(i+1);
			}
			for(int k = 0; k < cargoes.Count; k = checked(k+1))
			{
				item = list.CreateItem(listItem) as UIListItemContainer;
				// The controller is looked up on the child object of the new row named
				// DetailCargoItemController, and fed that cargo's table.
				detailCargoItemController = item.transform.Find("DetailCargoItemController").GetComponent("DetailCargoItemController") as DetailCargoItemController;
				detailCargoItemController.ItemSet(cargoes[k]);
			}
			UIManager.instance.UnlockInput();
		}));
	}
	
	
	
	public virtual void Main()
	{
	}
}
