// The host part: the networked racers that the LAN lobby's network manager spawns in the race (its spawn list, as
// Unity's NetworkManager inspector holds it): each race car and driver of GameDatabase as RaceScene builds it, with the
// NetworkIdentity and the scripts that keep it in step between the peers.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public static class NetworkPrefabs
{
    public static IEnumerable<GameObject> All()
    {
        foreach (var car in Content.Cars()) yield return Networked(RaceScene.Car(car.Name), typeof(NetworkMovement), typeof(NetworkPlayer));
        foreach (var driver in Content.Drivers()) yield return Networked(RaceScene.Driver(driver.Name));
    }

    static GameObject Networked(GameObject go, params System.Type[] scripts)
    {
        go.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
        foreach (var script in scripts) go.AddComponent(script);
        return go;
    }
}
