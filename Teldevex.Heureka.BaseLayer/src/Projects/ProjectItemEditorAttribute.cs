/*
 * Class-level attribute that records a Type. The Type can be set through the constructor or
 * replaced later through the property, and it is stored as given, without checking that it is
 * non-null or of any particular kind.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Projects;

[AttributeUsage(AttributeTargets.Class)]
public class ProjectItemEditorAttribute : System.Attribute
{
    #region Properties (1)

    // Public Properties (1)

    public Type ProjectItemEditorType
    {
        get
        {
            return _projectItemEditorType;
        }
        set
        {
            _projectItemEditorType = value;
        }
    }

    #endregion Properties

    #region Constructors (1)

    // Public Constructors (1)

    public ProjectItemEditorAttribute(Type projectItemEditorType)
    {
        _projectItemEditorType = projectItemEditorType;
    }
        
    #endregion Constructors

    #region Fields (1)

    // Private Fields (1)

    private Type _projectItemEditorType;

    #endregion Fields
}
