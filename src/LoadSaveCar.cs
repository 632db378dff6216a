/*
 * Saves and restores a car's part meshes and damage values in a folder under persistentDataPath
 * named by CarName. SaveCar writes each LoadSaveMeshItem to a file named by its lowercased name,
 * plus a Damage.json built from the Deformables. LoadCar reads that JSON back, reloads damaged
 * parts from disk, hides parts with damage 1, and copies values onto matching Deformables.
 * LoadFromString applies the damage from a JSON string without touching part files. Awake fills
 * items and deformables, which the other methods iterate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class ElementDamage
{
    public string name;
    public float damage;
}

[Serializable]
public class CarDamage
{
    public List<ElementDamage> Elements = new List<ElementDamage>();

    /// <summary>
    /// Linear search that returns the first exact name match, or null. Callers pass lowercased
    /// names because saved names are lowercased.
    /// </summary>
    public ElementDamage GetElementDamage(string name)
    {
        foreach (var item in Elements)
        {
            if (item.name == name)
            {
                return item;
            }
        }

        return null;
    }
}

public class LoadSaveCar : MonoBehaviour
{
    public string CarName = string.Empty;

    public Deformable[] deformables;
    public LoadSaveMeshItem[] items;

    public CarDamage SerializedDamage;

    /// <summary>
    /// carga la referencia de las piezas del coche
    /// </summary>
    public void Awake()
    {
        items = GetComponentsInChildren<LoadSaveMeshItem>();

        deformables = GetComponentsInChildren<Deformable>();
    }

    public string GetPath()
    {
        // For example, a CarName of "Rally" gives persistentDataPath + "/Rally/". Part files and
        // Damage.json sit directly inside it.
        return Application.persistentDataPath + "/" + CarName + "/";
    }

    public void LoadFromString(string file)
    {
        if (!String.IsNullOrEmpty(file))
        {
            SerializedDamage = JsonUtility.FromJson<CarDamage>(file);

            foreach (var item in items)
            {
                // A part with no saved element (not a deformable) has no damage.
                var element = SerializedDamage.GetElementDamage(item.name.ToLower());
                var damage = element != null ? element.damage : 0;

                // Only a damage of exactly 1 hides a part; partial damage leaves it visible.
                if (damage == 1)
                {
                    item.gameObject.SetActive(false);
                }
            }

            if (deformables != null && deformables.Length > 0)
            {
                foreach (var item in deformables)
                {
                    foreach (var elem in SerializedDamage.Elements)
                    {
                        // Matches on the lowercased name of the mesh filter's GameObject; the
                        // first matching element wins.
                        if (elem.name == item.filter.gameObject.name.ToLower())
                        {
                            item.Damage = elem.damage;
                            break;
                        }
                    }
                }
            }
        }
    }

    public void LoadCar()
    {
        var path = GetPath();
        if (Directory.Exists(path))
        {
            // Assumes Damage.json is present whenever the folder exists.
            var file = File.ReadAllText(path + "Damage.json");
            SerializedDamage = JsonUtility.FromJson<CarDamage>(file);

            foreach (var item in items)
            {
                var name = item.name.ToLower();
                var element = SerializedDamage.GetElementDamage(item.name.ToLower());
                var damage = element != null ? element.damage : 0;

                // Non-zero damage reloads the part's saved mesh. Zero damage deletes any file for
                // that part instead.
                if (damage != 0)
                {
                    item.LoadFromDisk(path + name);

                    if (damage == 1)
                    {
                        item.gameObject.SetActive(false);
                    }
                }
                else if (File.Exists(path + name))
                {
                    File.Delete(path + name);
                }
            }

            if (deformables != null && deformables.Length > 0)
            {
                foreach (var item in deformables)
                {
                    foreach (var elem in SerializedDamage.Elements)
                    {
                        if (elem.name == item.filter.gameObject.name.ToLower())
                        {
                            item.Damage = elem.damage;
                            break;
                        }
                    }
                }
            }
        }
    }

    public void SaveCar()
    {
        var path = GetPath();
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        //save all
        foreach (var item in items)
        {
            item.SaveToDisc(path + item.name.ToLower());
        }
        
        //save damage in json
        CarDamage damage = null;
        // When there are Deformables, the damage list is rebuilt from their current values.
        // Otherwise the last loaded SerializedDamage is written unchanged.
        if (deformables != null && deformables.Length > 0)
        {
            damage = new CarDamage();
            foreach (var item in deformables)
            {
                var element = new ElementDamage();
                element.name = item.filter.gameObject.name.ToLower();
                element.damage = item.Damage;
                damage.Elements.Add(element);
            }
        }
        else
        {
            damage = SerializedDamage;
        }
        
        var json = JsonUtility.ToJson(damage);
        File.WriteAllText(path + "Damage.json", json);
        // Kept in memory so that SavePart writes the same damage data.
        SerializedDamage = damage;
    }

    /// <summary>
    /// guarda en el disco una pieza del coche que ha sido modificada
    /// </summary>
    public void SavePart(LoadSaveMeshItem part)
    {
        var path = GetPath();
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        // Only this one part file is written. Damage.json is rewritten from SerializedDamage as it
        // stands, without reading the Deformables.
        part.SaveToDisc(path + part.name.ToLower());

        var json = JsonUtility.ToJson(SerializedDamage);
        File.WriteAllText(path + "Damage.json", json);
    }
}
