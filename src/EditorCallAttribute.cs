/*
 * Marker attribute with no members; it carries no data of its own.
 */
using System;

internal class EditorCallAttribute : Attribute
{
}
