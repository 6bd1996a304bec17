/*
 * Asset holding a unit's starting values; ShoppingBonus, limited to 0.3 to 3 in the inspector,
 * multiplies the cost of items this unit sells.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Unit", menuName = "Add JUnit", order = 1)]
public class JUnitSO : ScriptableObject
{
    public string Name;
    public int CR;
    public int Health;

    public List<string> PreWearedItems;   

    [Header("usage name#count")]
    public List<string> PrePocketItems;
    public List<string> PreKnownOptions;

    public int StartGold = 10;

    [Range(0.3f, 3.0f)]
    public float ShoppingBonus = 1.0f;
}
