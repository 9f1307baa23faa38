/*
 * Two-valued enumeration whose NotSet member is zero, the enum's default.
 */
namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
   public enum StandRegisterUsage
   {
      NotSet = 0,
      TreeSimulation = 1
   }
}
