/*
 * A marker attribute, carrying no data, for properties tagged to be left out.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.Inventory.Models
{
  [AttributeUsage(AttributeTargets.Property)]
  public class InventIgnoreAttribute : Attribute
  {
    public InventIgnoreAttribute() { }
  }
}
