/*
 * Marks a stand object property whose values conditions may be matched against.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConditionMatchableAttribute : Attribute
    {
    }
}
