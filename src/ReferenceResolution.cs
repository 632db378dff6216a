/*
 * Holds a base resolution of 1280 by 720 and its double, 2560 by 1440.
 */
using UnityEngine;

public static class ReferenceResolution {
    public static Vector2 normal = new Vector2(1280, 720);
    public static Vector2 doubled = normal * 2;
} 
