/*
 * Lists the product's configs as numbered cards and lets the user add, delete and select the
 * current one. Each activation rebuilds the cards from Context.Product.Configs and hooks the live
 * "current_config" data field, so any change to that field's value re-marks which card is current.
 * Deactivation unhooks the field. Selecting a config writes its id into that field instead of
 * changing the cards directly, and the PropertyChanged handler then updates IsCurrent.
 */
using JaldeVia.Core;
using RICBox.Core;
using RICBox.Core.ViewModels;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;
using System.ComponentModel;

namespace RICBox.ViewModels;

public class ConfigurationManagerViewModel
    : Screen,
      IRequireProductContext
{
    private readonly IMessageBoxService _msgBoxService;
    public BindableCollection<ConfigViewModel> Configurations { get; } = [];
    public ProductPluginContext Context { get; set; }

    public ConfigurationManagerViewModel(IMessageBoxService msgBoxService)
    {
        _msgBoxService = msgBoxService;
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        if (Context is null)
        {
            throw new InvalidOperationException(
                $"This view model requires product context but it is null");
        }

        // Clearing first stops repeated activations from duplicating cards.
        Configurations.Clear();

        var configs =
            from config in Context.Product.Configs
            select config;

        // Numbers are 1-based positions, so the third config in the sequence gets Number 3.
        var configCardViewModels =
            from c in configs.Select<IConfig, (IConfig Element, int Index)>((c, i) => (c, i))
            select new ConfigViewModel(c.Element)
            {
                Number = c.Index + 1
            };

        foreach (var configCardViewModel in configCardViewModels)
        {
            Configurations.Add(configCardViewModel);
        }

        // Marks the current card right away, then keeps it in sync through the handler. The
        // field's value is compared to config ids as a string.
        if (CurrentConfig is not null)
        {
            CurrentConfig.PropertyChanged += CurrentConfig_PropertyChanged;
            AssignCurrentConfig(CurrentConfig.ValueAsType.ToString());
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        if (CurrentConfig is not null)
        {
            CurrentConfig.PropertyChanged -= CurrentConfig_PropertyChanged;
        }
    }

    private void CurrentConfig_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(IDataFieldLiveVM.ValueAsType))
        {
            return;
        }

        if (sender is not IDataFieldLiveVM dataFieldLiveVM)
        {
            return;
        }

        AssignCurrentConfig(dataFieldLiveVM.ValueAsType.ToString());
    }

    private IDataFieldLiveVM _currentConfig;
    /// <summary>
    /// Looks the field up on every read. When Context, Product or the map is null, the lookup is
    /// skipped and the last field found is returned.
    /// </summary>
    private IDataFieldLiveVM CurrentConfig
    {
        get
        {
            Context?.Product?.DataFieldMap?.TryGetValue("current_config", out _currentConfig);
            return _currentConfig;
        }
    }

    /// <summary>
    /// Gives cards their 1-based positions again, so deleting card 2 of 4 leaves numbers 1, 2, 3.
    /// </summary>
    private void RenumberConfigs()
    {
        for (var i = 1; i <= Configurations.Count; i++)
        {
            Configurations[i - 1].Number = i;
        }
    }

    private void AssignCurrentConfig(string currentConfigId)
    {
        foreach (var configuration in Configurations)
        {
            configuration.IsCurrent = configuration.Config.Id == currentConfigId;
        }
    }

    public void AddConfig()
    {
        // The config is created in the product first, then appended with the next number. It does
        // not become current.
        var configCardViewModel = new ConfigViewModel(Context.Product.Configs.CreateConfig())
        {
            Number = Configurations.Count + 1
        };

        Configurations.Add(configCardViewModel);
    }

    public void RemoveConfig(ConfigViewModel item)
    {
        // Deletion of the current config is refused. The check uses Configs.Current, not the
        // IsCurrent flags on the cards.
        if (item.Config.Id == Context.Product.Configs.Current.Id)
        {
            _msgBoxService.ShowAlert(
                "You cannot delete the current config." +
                System.Environment.NewLine +
                "Set another config as the current config and try again.",
                "Cannot Delete Config");

            return;
        }

        // The product deletes the config before the card is removed, so the card stays in the list
        // if DeleteConfig throws.
        Context.Product.Configs.DeleteConfig(item.Config.Id);
        Configurations.Remove(item);
        RenumberConfigs();
    }

    public void SetConfig(ConfigViewModel item)
    {
        // Does nothing if the field is missing. The highlight moves only after the field raises
        // its ValueAsType change.
        CurrentConfig?.SetAndLock(item.Config.Id);
    }
}

/// <summary>
/// A card for one config. Number and IsCurrent notify the view when they change, and Config is
/// fixed at construction.
/// </summary>
public class ConfigViewModel : PropertyChangedBase
{
    private int _number;
    private bool _isCurrent;

    public ConfigViewModel(IConfig config)
    {
        Config = config;
    }

    public IConfig Config { get; }

    public int Number
    {
        get => _number;
        set => SetAndNotify(ref _number, value);
    }

    public bool IsCurrent
    {
        get => _isCurrent;
        set => SetAndNotify(ref _isCurrent, value);
    }
}
