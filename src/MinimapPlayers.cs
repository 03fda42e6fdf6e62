/*
 * Creates and removes named copies of a marker prefab under this object, keeping them in a list so
 * they can be found by name.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinimapPlayers : MonoBehaviour
{
    public GameObject Marker;

    private List<GameObject> markers = new List<GameObject>();
    public void createMaker(string pName)
    {
        GameObject marker = Instantiate(Marker) as GameObject;
        marker.transform.SetParent(transform);
        marker.transform.localScale = new Vector3(50f,1f,50f);
        marker.name = pName;
        markers.Add(marker);
    }

    public void destroyMarker(string pName)
    {
        // Removes only the first marker with that name; if none matches, nothing happens.
        for (int count = 0;count < markers.Count;count++)
        {
            if(pName == markers[count].name)
            {
                Destroy(markers[count]);
                markers.RemoveAt(count);
                return;
            }
        }
    }
}
