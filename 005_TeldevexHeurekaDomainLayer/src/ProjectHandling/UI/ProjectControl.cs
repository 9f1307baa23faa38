namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
	/// <summary>
	/// Delegate matching IProjectControl.SetProject, so the method can be passed as a callback.
	/// </summary>
	public delegate void SetProject(Project project);
	public interface IProjectControl
	{
		void SetProject(Project project);
	}
}
