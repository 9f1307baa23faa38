/*
 * Button combinations for a dialog: OK, OK with Cancel, or Yes with No.
 */
namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public enum DontShowAgainButtons
    {
        OK, OKCancel, YesNo
    } 
}
