namespace Tasks
{
	/// <summary>
	/// Defines a generic interface for all task-implementing entities.
	/// </summary>
	public interface ITask
	{
		/// <summary>
		/// Handler delegate executed after the task has been performed
		/// </summary>
		event System.Action onComplete;

		/// <summary>
		/// Returns true if the task is in the completed state, false otherwise.
		/// </summary>
		bool isDone { get; }

		/// <summary>
		/// The main method to perfom the task.
		/// </summary>
		void Execute();
	}

}
