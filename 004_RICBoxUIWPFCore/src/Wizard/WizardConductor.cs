/*
 * Drives a wizard as a navigation stack over the screen list a subclass supplies. Screens are
 * found by display name: activation calls the entry's factory, gives the new screen that name and
 * pushes it onto the stack. Next follows the list order, Previous pops the stack, and GoToScreen
 * events received while the wizard is active jump by name, since the conductor subscribes on
 * activation and unsubscribes on deactivation. Every activation and close refreshes the navigation
 * properties used by the buttons. The context is read from the parent, which must provide one.
 */
using JaldeVia.Core.Events;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.UI.WPF.Core.Wizard.Events;
using Stylet;
using NLog;

namespace RICBox.UI.WPF.Core.Wizard;

public abstract class WizardConductor<TContext> : Conductor<IScreen>.StackNavigation, IHaveContext<TContext>,
	IHandleEvent<GoToScreen>
{
	private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

	/// <summary>
	/// Lookups use the first entry with a matching name, so display names should be unique.
	/// </summary>
	public abstract IList<ScreenEntry<TContext>> Screens { get; }

	private readonly IEventAgg _eventAggregator;

	public WizardConductor(IEventAgg eventAggregator)
	{
		_eventAggregator = eventAggregator;
	}

	#region Convenience Methods
	private ScreenEntry<TContext>? GetCurrentScreenEntry()
	{
		return Screens.FirstOrDefault(x => x.DisplayName == CurrentScreenName);
	}
	#endregion
	#region Conductor
	private void RefreshProperties()
	{
		NotifyOfPropertyChange(() => CurrentScreenName);
		NotifyOfPropertyChange(() => CurrentScreenNumber);

		NotifyOfPropertyChange(() => CanFinish);
		NotifyOfPropertyChange(() => CanPreviousScreen);
		NotifyOfPropertyChange(() => CanNextScreen);
	}

	protected override void OnInitialActivate()
	{
		base.OnInitialActivate();

		// Opens the first entry; an empty list leaves no screen active.
		ActivateWizardScreenByName(Screens.FirstOrDefault()?.DisplayName);
	}
	protected override void OnActivate()
	{
		base.OnActivate();

		_eventAggregator.Subscribe(this);
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();

		_eventAggregator.Unsubscribe(this);
	}
	public override void ActivateItem(IScreen item)
	{
		base.ActivateItem(item);
		RefreshProperties();
	}

	public override void CloseItem(IScreen item)
	{
		base.CloseItem(item);
		RefreshProperties();
	}
	#endregion
	#region Navigation Methods
	protected virtual string? GetNextScreenName()
	{
		// A missing current entry gives -1 and so null. With three screens and the current one at
		// index 2, the next index 3 is not less than 3, so null comes back and nothing happens.
		var currentIndex = Screens.IndexOf(GetCurrentScreenEntry()!);
		if(currentIndex > -1)
		{
			var nextIndex = currentIndex + 1;
			if(nextIndex < Screens.Count)
			{
				return Screens[nextIndex].DisplayName;
			}
		}

		return null;
	}

	private void ActivateWizardScreenByName(string? name)
	{
		if (string.IsNullOrWhiteSpace(name))
		{
			return;
		}

		// If already active, dont do anything
		if (CurrentScreenName == name)
		{
			return;
		}

		var screenEntry = Screens.FirstOrDefault(x => x.DisplayName == name);
		if(screenEntry != null)
		{
			// Each navigation creates a new instance; earlier instances stay below it on the
			// stack.
			var screen = (IScreen)screenEntry.Factory();
				
			screen.DisplayName = screenEntry.DisplayName;
			ActivateItem(screen);

			return;
		}

		_logger.Error($"Wizard screen ({name}) does not exist, unable to navigate");
	}
	#endregion
	#region IWizardConductor
	public void Handle(GoToScreen e)
	{
		// The event may arrive on another thread, so the work runs synchronously on the UI thread.
		Execute.OnUIThreadSync(() =>
		{
			ActivateWizardScreenByName(e.Name);
		});
	}
	#endregion
	#region IWizard Navigation Buttons
	public virtual void NextScreen()
	{
		var nextScreenName = GetNextScreenName();

		ActivateWizardScreenByName(nextScreenName);
	}

	public virtual void PreviousScreen()
	{
		// Returns to the screen below on the stack rather than the previous list entry, so after a
		// jump it goes back to the screen the jump started from.
		GoBack();
	}

	public virtual void Finish()
	{
		_eventAggregator.PublishOnUIThread(new WizardFinished());
	}

	public virtual void Cancel()
	{
		_eventAggregator.PublishOnUIThread(new WizardCanceled());
	}

	public void GoToScreen(string name)
	{
		ActivateWizardScreenByName(name);
	}
	#endregion
	#region IHaveContext
	public TContext Context 
	{
		get
		{
			if(Parent is IHaveContext<TContext> parentContext)
			{
				return parentContext.Context;
			}

			// Thrown whenever the parent is missing or provides no context of this type.
			throw new NullReferenceException("Parent must implement IHaveContext");
		}
	}
	#endregion
	#region IWizardNavigation Properties
	public string? CurrentScreenName 
	{
		get => ActiveItem?.DisplayName;
		 
		set 
		{
			ActivateWizardScreenByName(value);
		} 
	}
	/// <summary>
	/// One-based position; 0 when no entry matches the active screen.
	/// </summary>
	public int CurrentScreenNumber => Screens.IndexOf(GetCurrentScreenEntry()!) + 1;
	public virtual bool CanFinish => true;
	public virtual bool CanPreviousScreen 
	{ 
		get 
		{
			var firstScreenName = Screens.FirstOrDefault()?.DisplayName;
			// Compares against the first screen so Previous is disabled there.
			return CurrentScreenName != firstScreenName;
		} 
	}
	public virtual bool CanNextScreen 
	{ 
		get 
		{
			var lastScreenName = Screens.LastOrDefault()?.DisplayName;
			// Compared by name, so with an empty list both names are null and Next is disabled.
			return CurrentScreenName != lastScreenName;
		} 
	}
	#endregion
}
