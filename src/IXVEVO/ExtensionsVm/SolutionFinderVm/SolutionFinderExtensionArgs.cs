using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.Logger;
using System;
using IXVEVO.SolutionFinderService.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.SolutionFinderVm
{
	/// <summary>
	/// Arguments for the solution finder service (SFS) extension.
	/// </summary>
	public class SolutionFinderExtensionArgs
	{
		/// <summary>
		/// Gets or sets the type of the solution.
		/// </summary>
		public SolutionType Type { get; set; }

		/// <summary>
		/// Gets or sets the request.
		/// </summary>
		public SfsRequest Request { get; set; }

		/// <summary>
		/// Gets or sets the command.
		/// </summary>
		public IExtensionCommand SupportCommand { get; set; }

		/// <summary>
		/// Types of solutions to search for.
		/// </summary>
		public enum SolutionType
		{
			/// <summary>
			/// Default when no solution type has been chosen.
			/// </summary>
			None,
			/// <summary>
			/// Search driven by the printer's reported status.
			/// </summary>
			Status,
			/// <summary>
			/// Search driven by an explicit request, carried in Request.
			/// </summary>
			Request,
		}
	}
}
