/*
 * Marks a property with an inclusive start and end position; Length counts both ends, so (24, 30)
 * gives 7.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.Inventory.Models
{
  [AttributeUsage(AttributeTargets.Property)]
  public class InventFieldAttribute : Attribute
  {
    public int StartPos { get; }
    public int EndPos { get; }


    public InventFieldAttribute(int startPos, int endPos)
    {
      StartPos = startPos;
      EndPos = endPos;
    }

    #region accessors

    public int Length
    {
      get { return EndPos - StartPos + 1; }
    }

    #endregion
  }
}
