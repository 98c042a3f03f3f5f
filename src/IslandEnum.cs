/*
 * Nests a MODE enum with three values: OVERVIEW, AREA and MODEL.
 */
using UnityEngine;

public class IslandEnum
{
    public enum MODE
    {
        OVERVIEW,
        AREA,
        MODEL
    }
}
