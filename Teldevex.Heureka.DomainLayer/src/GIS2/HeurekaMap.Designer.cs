namespace Teldevex.Heureka.DomainLayer.GIS2
{
    partial class HeurekaMap
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
