/*
 * A MonoBehaviour with empty Awake, callback and Main methods, plus a method that writes the id,
 * master id, name, capacity, speed, mileage and remaining value of each vehicle in a list to the
 * log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class SampleModelController : MonoBehaviour {
  public virtual void Awake() { }
  
  public virtual void OnAvailableCallBack(Hashtable data) { }
  
  public virtual void SampleAvailableVehicle() {
    List<VehicleModel.Vehicle> vehicles = null;
    if (vehicles == null) return;
    foreach (VehicleModel.Vehicle vehicle in vehicles) {
      Debug.Log("id:" + vehicle.id);
      Debug.Log("master_id:" + vehicle.master_id);
      Debug.Log("name:" + vehicle.name);
      Debug.Log("capacity" + vehicle.capacity);
      Debug.Log("speed" + vehicle.speed);
      Debug.Log("mileage" + vehicle.mileage);
      Debug.Log("remaining" + vehicle.remaining);
    }
  }
  
  public virtual void Main() { }
}
