/*
 * Backs a status bar with a text, an optional command and a colour brush, starting with the ready
 * message in the not-ready colour. SubscribeToSignal hooks one signal type on the bus. Each
 * received signal's details go through HandleFunctionStatusMessage into SetStatusMessage, which
 * updates all three properties. Every setter notifies only on an actual change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.StatusBar;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Properties;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.StatusBar
{
	internal sealed class StatusBarViewModel : ViewModelBase, IStatusBarViewModel
	{
		/// <summary>
		/// One brush per state is created once and reused. Repeating a state hands WindowStateColor
		/// the same instance, and its Equals check then skips the notification.
		/// </summary>
		private readonly IDictionary<StatusMessageState, SolidColorBrush> colorsByStatusMessageState = new Dictionary<StatusMessageState, SolidColorBrush>
		{
			{ StatusMessageState.NotReady, new SolidColorBrush(Color.FromRgb(1, 119, 206)) },
			{ StatusMessageState.Busy, new SolidColorBrush(Color.FromRgb(202, 81, 0)) },
			{ StatusMessageState.Error, new SolidColorBrush(Color.FromRgb(255, 0, 0)) }
		};

		private readonly ISignalBus signalBus;
		private string statusMessage;
		private ICommand statusMessageCommand;
		private SolidColorBrush windowStateColor;

		public StatusBarViewModel(ISignalBus signalBus)
		{
			this.signalBus = signalBus;
			WindowStateColor = colorsByStatusMessageState[StatusMessageState.NotReady];
			StatusMessage = Resources.StatusMessageReady;
		}

		public string StatusMessage
		{
			get
			{
				return statusMessage;
			}
			set
			{
				if (statusMessage == value)
				{
					return;
				}

				statusMessage = value;
				NotifyPropertyChanged(nameof(StatusMessage));
			}
		}

		public ICommand StatusMessageCommand
		{
			get
			{
				return statusMessageCommand;
			}
			set
			{
				if (statusMessageCommand == value)
				{
					return;
				}

				statusMessageCommand = value;
				NotifyPropertyChanged(nameof(StatusMessageCommand));
			}
		}

		public SolidColorBrush WindowStateColor
		{
			get
			{
				return windowStateColor;
			}
			set
			{
				// The null check lets the first assignment, from the constructor, through so that
				// it notifies.
				if (windowStateColor != null && windowStateColor.Equals(value))
				{
					return;
				}

				windowStateColor = value;
				NotifyPropertyChanged(nameof(WindowStateColor));
			}
		}

		public void SubscribeToSignal<TSignal>() where TSignal : ISignal<IStatusMessageDetails>
		{
			// The subscription is kept in the base class's Disposables collection rather than
			// discarded.
			Disposables.Add(signalBus.Subscribe<TSignal>((TSignal signal) => { HandleFunctionStatusMessage(signal); }));
		}

		private void HandleFunctionStatusMessage(ISignal<IStatusMessageDetails> payload)
		{
			SetStatusMessage(payload.Data);
		}

		private void SetStatusMessage(IStatusMessageDetails details)
		{
			StatusMessage = details.Text;
			StatusMessageCommand = details.Command;
			// Only the three mapped states work here. Any other state makes the indexer throw
			// KeyNotFoundException after the text and command have already been set.
			WindowStateColor = colorsByStatusMessageState[details.State];
		}
	}
}
