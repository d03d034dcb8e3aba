/*
 * Keeps a row of status icons under IconsRoot. AddStatus instantiates an icon, but discards it and
 * returns null when its texture is missing. Every add or remove re-sorts the icons by status id
 * and lays them out 65 units apart along x.
 */
using UnityEngine;
using System.Collections.Generic;

public class HudStatusesIconsContainer : MonoBehaviour
{
    const float IconsOffsetX = 65;

    public GameObject StatusIconPrefab;
    public Transform IconsRoot;

    List<HudStatusIcon> Icons = new List<HudStatusIcon>();

    public HudStatusIcon AddStatus(string statusId)
    {
        GameObject obj = Instantiate(StatusIconPrefab) as GameObject;
        HudStatusIcon iconObject = obj.GetComponent<HudStatusIcon>();

        if (!iconObject.SetIcon(statusId))
        {
            Destroy(obj);
            return null;
        }

        // Scale is kept across reparenting so the icon does not take on the parent's scale.
        Vector3 scale = obj.transform.localScale;
        obj.transform.parent = IconsRoot;
        obj.transform.localScale = scale;

        Icons.Add(iconObject);

        RearrangeIcons();

        return iconObject;
    }

    public void RemoveIcon(HudStatusIcon icon)
    {
        if (Icons.Contains(icon))
        {
            Icons.Remove(icon);
            if (icon.gameObject)
            {
                Destroy(icon.gameObject);
            }
            RearrangeIcons();
        }
    }

    public void RemoveAllIcons()
    {
        // Clears the tracking list and destroys every child of IconsRoot, including any not added
        // through AddStatus.
        Icons = new List<HudStatusIcon>();

        foreach (Transform child in IconsRoot)
        {
            if (child && child.gameObject)
            {
                Destroy(child.gameObject);
            }
        }
    }

    void RearrangeIcons()
    {
        Icons.Sort((HudStatusIcon i1, HudStatusIcon i2) => { return i1.StatusId.CompareTo(i2.StatusId); });

        Vector3 pos = Vector3.zero;
        // For example, three icons sorted as a, b and c sit at x 0, 65 and 130.
        for (int i = 0, imax = Icons.Count; i < imax; i++)
        {
            Icons[i].transform.localPosition = pos;
            pos.x += IconsOffsetX;
        }
    }
}
