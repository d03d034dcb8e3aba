/*
 * Tags a button with the shop category it stands for, set in the inspector.
 */
using UnityEngine;

using CymeVik;

public class ShopCategoryButton : MonoBehaviour
{
    public ItemsDB.ShopCategory ShopCategory;
}
