/*
 * Creates a new KeyHandlingService for each view model id, giving each the single input command
 * service supplied at construction. It is excluded from code coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Presentation.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Input
{
	[ExcludeFromCodeCoverage]
	internal sealed class KeyHandlingServiceFactory : IKeyHandlingServiceFactory
	{
		private readonly IInputCommandService inputCommandService;
		public KeyHandlingServiceFactory(IInputCommandService inputCommandService)
		{
			this.inputCommandService = inputCommandService;
		}

		public IKeyHandlingService Create(Guid viewModelId)
		{
			return new KeyHandlingService(inputCommandService, viewModelId);
		}
	}
}
