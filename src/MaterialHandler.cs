/*
 * Delegate type for callbacks that receive a Unity Material.
 */
using UnityEngine;

public delegate void MaterialHandler(Material material);
