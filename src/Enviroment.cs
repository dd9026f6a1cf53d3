/*
 * Holds a per-level colour, chosen by level modulo the array length.
 */
using UnityEngine;

[System.Serializable]
public class Enviroment
{
    public Color enviromentColor;
}
