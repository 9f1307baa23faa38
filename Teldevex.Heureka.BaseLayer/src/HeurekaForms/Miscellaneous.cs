/*
 * Gathers small enums and event delegates for forms: the login mode, read or write database setup,
 * button sets for a dialog with a do-not-show-again option, numeric editor kinds, save scope and
 * spring layout direction.
 */
using System;
using System.Data.SqlClient;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public enum AuthenticationMode
    {
        Windows,
        Sql,
    }
}

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public delegate void ContextMenuEventHandler(object sender, ContextMenuEventArgs e);
}

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public enum DbConfigurationMode
    {
        Read,
        Write,
    }
}

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public enum DontShowAgainButtons
    {
        OK,
        OKCancel,
        YesNo,
    }
}

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public delegate void NodeSelectEventHandler();
}

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    /// <summary>
    /// Members run from currency and fractional types to integers of growing width.
    /// </summary>
    public enum NumEditType
    {
        Currency,
        Decimal,
        Single,
        Double,
        SmallInteger,
        Integer,
        LargeInteger
    }
}

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public enum SaveLocation
    {
        Project,
        Global
    }
}

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public enum SpringLayoutDirection
    {
        Horizontal,
        Vertical
    }
}

namespace Teldevex.Heureka.BaseLayer.HeurekaMath
{
    public enum MathOperator
    {
        /// <summary>
        /// Unknown is the zero value, so an unassigned operator reads as Unknown.
        /// </summary>
        Unknown,
        Addition,
        Subtraction,
        Multiplication,
        Division
    }
}
