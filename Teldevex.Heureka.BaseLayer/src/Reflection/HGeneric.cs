using System;

namespace Teldevex.Heureka.BaseLayer.Reflection;
public static class HGeneric
{
    #region Methods (2)

    // Public Methods (1)

    /// <summary>
    /// Check whether provided type is nullable and returns underlying type
    /// </summary>
    public static Type? ConvertNullableToUnderlyingType(this Type dataType)
    {
        if (dataType == null)
        {
            return null;
        }
        return Nullable.GetUnderlyingType(dataType) ?? dataType;
    }              
                  
                    
    #endregion Methods
}
