/*
 * A search tab that filters the product's data fields by sending a "match" command to the CLI
 * interpreter and showing only the fields whose canonical names appear in the output. Search,
 * Clear and the view's filter predicate share one set of matching names, and each change to that
 * set is followed by a Refresh of the collection view. The view is sorted by display name with a
 * natural comparer, and recent search texts are kept newest first.
 */
using JaldeVia.Core.Text;
using RICBox.Core.ViewModels;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;
using System.Collections;
using System.ComponentModel;
using System.Windows.Data;

namespace RICBox.ViewModels;

public class ConfigurationSearchTabViewModel
    : Screen,
      IRequireProductContext
{
    /// <summary>
    /// Caps SearchHistory, so an eleventh entry pushes out the oldest one.
    /// </summary>
    public const int MaxHistoryItems = 10;

    private bool _filterLockedFields;
    private bool _filterNotResetFields;
    private bool _filterNotZeroFields;
    private bool _filterUnsavedFields;
    private bool _isSearchHistoryVisible;
    /// <summary>
    /// Canonical names allowed through the filter. It holds every field's name when no search is
    /// active.
    /// </summary>
    private readonly HashSet<string> _matchingCanonicalNames = [];

    private string _searchText = string.Empty;

    public BindableCollection<IDataFieldLiveVM> DataFields { get; } = [];
    public ProductPluginContext Context { get; set; }
    public ICollectionView FilteredDataFields { get; private set; }

    internal class DisplayNameComparer : IComparer
    {
        private static readonly NaturalStringComparer _comparer = new();

        /// <summary>
        /// Items that are not data fields compare as equal (0), so their order is not defined.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (x is not IDataFieldLiveVM xvm)
            {
                return 0;
            }

            if (y is not IDataFieldLiveVM yvm)
            {
                return 0;
            }

            return _comparer.Compare(xvm.DisplayName, yvm.DisplayName);
        }
    }

    public BindableCollection<string> SearchHistory { get; } = [];

    public ConfigurationSearchTabViewModel()
    {
        DisplayName = "Search";
    }

    protected override void OnInitialActivate()
    {
        base.OnInitialActivate();

        // Fields are copied once. ResetFilter fills the set before the filter is attached, so
        // every field shows at first.
        DataFields.AddRange(Context.Product.DataFields);
        ResetFilter();
        // The default view over this list is a ListCollectionView, which is what allows the
        // CustomSort assignment.
        FilteredDataFields = CollectionViewSource.GetDefaultView(DataFields);
        FilteredDataFields.Filter = SearchFilter;
        (FilteredDataFields as ListCollectionView).CustomSort = new DisplayNameComparer();
    }

    internal bool SearchFilter(object o)
    {
        return o is IDataFieldLiveVM dataFieldLiveVM &&
               _matchingCanonicalNames.Contains(dataFieldLiveVM.CanonicalName);
    }

    private void ResetFilter()
    {
        _matchingCanonicalNames.Clear();

        foreach (var dataField in Context.Product.DataFields)
        {
            _matchingCanonicalNames.Add(dataField.CanonicalName);
        }
    }

    private void AddToHistory(string item)
    {
        // Blank text is not recorded. A repeated entry is moved to the front instead of being
        // duplicated.
        if (string.IsNullOrWhiteSpace(item))
        {
            return;
        }

        SearchHistory.Remove(item);
        SearchHistory.Insert(0, item);

        if (SearchHistory.Count > MaxHistoryItems)
        {
            // Removes everything after the first ten entries, which keeps the ten newest.
            SearchHistory.RemoveRange(SearchHistory.ToArray()[MaxHistoryItems..]);
        }
    }

    /// <summary>
    /// Restores the unfiltered state without calling the interpreter. The history is left as it is.
    /// </summary>
    public void Clear()
    {
        SearchText = string.Empty;

        FilterLockedFields = false;
        FilterNotResetFields = false;
        FilterNotZeroFields = false;
        FilterUnsavedFields = false;

        ResetFilter();

        FilteredDataFields?.Refresh();
    }

    public void Search()
    {
        // The set is rebuilt from scratch on every search.
        _matchingCanonicalNames.Clear();

        // Each ticked filter adds one flag. For example, locked plus nonzero gives "--locked
        // --nonzero".
        List<string> searchArgs = [];

        if (FilterLockedFields)
        {
            searchArgs.Add("--locked");
        }

        if (FilterNotResetFields)
        {
            searchArgs.Add("--nonreset");
        }

        if (FilterNotZeroFields)
        {
            searchArgs.Add("--nonzero");
        }

        if (FilterUnsavedFields)
        {
            searchArgs.Add("--notsaved");
        }

        // With no text and no flags, every field matches and the interpreter is not called.
        if (string.IsNullOrWhiteSpace(SearchText) && searchArgs.Count == 0)
        {
            ResetFilter();
        }
        else
        {
            string output;

            // Flags alone give "match --locked". The text "gain" with the locked filter gives
            // "match gain --locked".
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                output =
                    Context.Product.CliInterpreter.Interpret(
                        $"match {string.Join(" ", searchArgs)}");
            }
            else
            {
                output =
                    Context.Product.CliInterpreter.Interpret(
                        $"match {SearchText} {string.Join(" ", searchArgs)}");
            }

            IEnumerable<string> tempCanonicalNames;

            // For output starting with "NAME", the first two non-empty lines are skipped and the
            // first space-separated word of each remaining line is taken as a canonical name.
            if (output.StartsWith("NAME"))
            {
                tempCanonicalNames =
                    from name in output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)[2..]
                    select name.Split(' ').FirstOrDefault()
                        into name
                        where !string.IsNullOrWhiteSpace(name)
                        select name;
            }
            else
            {
                // Any other output is split into lines, and the loop below keeps the first word of
                // each line.
                tempCanonicalNames = output.Split('\n');
            }

            foreach (var canonicalName in tempCanonicalNames)
            {
                _matchingCanonicalNames.Add(canonicalName.Split(' ').FirstOrDefault());
            }
        }

        // The text is trimmed before it is stored, so a blank search adds nothing to the history.
        AddToHistory(SearchText.Trim());
        FilteredDataFields?.Refresh();
    }

    /// <summary>
    /// Picking a history entry hides the list and reruns the search, which also moves that entry
    /// back to the top.
    /// </summary>
    public void SearchByItem(string item)
    {
        SearchText = item;
        IsSearchHistoryVisible = false;
        Search();
    }

    public string SearchText
    {
        get => _searchText;
        set => SetAndNotify(ref _searchText, value);
    }

    public bool FilterLockedFields
    {
        get => _filterLockedFields;
        set => SetAndNotify(ref _filterLockedFields, value);
    }

    public bool FilterNotResetFields
    {
        get => _filterNotResetFields;
        set => SetAndNotify(ref _filterNotResetFields, value);
    }

    public bool FilterNotZeroFields
    {
        get => _filterNotZeroFields;
        set => SetAndNotify(ref _filterNotZeroFields, value);
    }

    public bool FilterUnsavedFields
    {
        get => _filterUnsavedFields;
        set => SetAndNotify(ref _filterUnsavedFields, value);
    }

    public bool IsSearchHistoryVisible
    {
        get => _isSearchHistoryVisible;
        set => SetAndNotify(ref _isSearchHistoryVisible, value);
    }
}
