/*
 * Marks a Transform field ([Anchor]) as a point on the model where effects or bullets attach; it
 * carries no data of its own.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class AnchorAttribute : Attribute
{
}
