/*
 * Holds a single increased-production factor as a double. It has a copy constructor used for
 * cloning, and custom versioned serialization that writes a "Version" entry of 1 alongside the
 * value. Equality and hashing depend only on that value, so two instances with the same factor
 * compare equal and hash alike.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    using BaseLayer.SerializationManagement;

    [Serializable]
    public class BreedingIncreasedProduction : ICloneable, ISerializable
    {
     #region Constructors
     public BreedingIncreasedProduction(double increase)
      {
       _increase = increase;
      }


     #region Special constructors
     public BreedingIncreasedProduction(BreedingIncreasedProduction copy)
     {
      _increase = copy._increase;
     }

     private BreedingIncreasedProduction(SerializationInfo info, StreamingContext context)
     {
      if (info != null)
      {
       // A missing "Version" entry leaves the version at 0, which matches no case, so _increase
       // keeps its default of 0.0.
       int nVersion = 0;
       IList<string> valuenames = SerializationHelper.GetSerializedNames(info);
       if(valuenames.Contains("Version"))
       {
        nVersion = info.GetInt32("Version");
       }
       switch (nVersion) {
        case 1: 
         // The value is read with the runtime type of the still-zero field, which is double.
         _increase  = (double)info.GetValue("_increase", _increase.GetType());
         break;
       }

      }
     }
     #endregion Special constructors

     #endregion

     #region Methods

     #region Deep copy

      public BreedingIncreasedProduction Clone()
      {
          return new BreedingIncreasedProduction(this);
      }

      object ICloneable.Clone()
      {
       return Clone();
      }

     #endregion

     #region Serialize/Deserialize
     [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
     [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
     public void GetObjectData(SerializationInfo info, StreamingContext context)
     {
      if (info != null)
      {
       // The key names and version number written here must match the ones the deserializing
       // constructor looks for.
       info.AddValue("Version", 1);
       info.AddValue("_increase", _increase, _increase.GetType());
      }
     }

     #endregion


     #endregion

     #region Misc. overridden methods

     public override bool Equals(object obj)
     {
      // A null argument or an object of any other type fails this check and yields false.
      if (!(obj is BreedingIncreasedProduction))
       return false;
      if (!(((BreedingIncreasedProduction)obj).Increase.Equals(Increase)))
       return false;
      return true;
     }

     public override int GetHashCode()
     {
      return Increase.GetHashCode();
     }

     #endregion

     
     #region Variables

     private double _increase;

     #endregion

     #region Properties

     public double Increase
     {
      get
      {
       return _increase;
      }
      set
      {
       _increase = value;
      }
     }
    }
   }
  #endregion
