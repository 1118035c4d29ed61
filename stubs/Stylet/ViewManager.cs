// Stand-in for Stylet's view location: IViewManager / ViewManager (XViewModel -> XView, created by a factory such as the DI container) and the View attached properties (View.Model, View.ActionTarget).
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Stylet;

public interface IViewManager
{
    /// <summary>
    /// Returns the view already attached to <paramref name="model"/>, or creates and binds a new one.
    /// </summary>
    UIElement CreateAndBindViewForModelIfNecessary(object model);
}

public class ViewManager : IViewManager
{
    private readonly Func<Type, object> _viewFactory;

    public ViewManager(Func<Type, object> viewFactory)
    {
        _viewFactory = viewFactory;
    }

    public UIElement CreateAndBindViewForModelIfNecessary(object model)
    {
        if (model is IViewAware { View: { } existing })
            return existing;

        var view = (UIElement)_viewFactory(LocateViewForModel(model.GetType()));
        // Views without code-behind have only the generated InitializeComponent; a second call is ignored by WPF.
        view.GetType().GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes)?.Invoke(view, null);
        BindViewToModel(view, model);
        return view;
    }

    /// <summary>
    /// The view's name is the model's full name with "ViewModel" replaced by "View" (RICBox.ViewModels.HomeViewModel ->
    /// RICBox.Views.HomeView), looked up in the model's assembly first, then in every loaded assembly.
    /// </summary>
    public virtual Type LocateViewForModel(Type modelType)
    {
        var viewName = modelType.FullName!.Replace("ViewModel", "View");
        return modelType.Assembly.GetType(viewName)
            ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(viewName)).FirstOrDefault(t => t != null)
            ?? throw new InvalidOperationException($"Unable to find a view for {modelType.FullName} (looked for {viewName})");
    }

    public virtual void BindViewToModel(UIElement view, object model)
    {
        View.SetActionTarget(view, model);
        if (view is FrameworkElement element)
            element.DataContext = model;
        (model as IViewAware)?.AttachView(view);
        CommandManager.InvalidateRequerySuggested();
    }
}

public static class View
{
    /// <summary>
    /// Set by the bootstrapper; View.Model does nothing while it is null (as in the designer).
    /// </summary>
    public static IViewManager? ViewManager { get; set; }

    /// <summary>
    /// The object whose methods s:Action calls; inherited down the tree from the view the view manager bound.
    /// </summary>
    public static readonly DependencyProperty ActionTargetProperty = DependencyProperty.RegisterAttached(
        "ActionTarget", typeof(object), typeof(View), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    public static object? GetActionTarget(DependencyObject obj) => obj.GetValue(ActionTargetProperty);

    public static void SetActionTarget(DependencyObject obj, object? value) => obj.SetValue(ActionTargetProperty, value);

    /// <summary>
    /// Shows the view of the given view model as the content of a ContentControl or ContentPresenter.
    /// </summary>
    public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
        "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

    public static object? GetModel(DependencyObject obj) => obj.GetValue(ModelProperty);

    public static void SetModel(DependencyObject obj, object? value) => obj.SetValue(ModelProperty, value);

    private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (ReferenceEquals(e.OldValue, e.NewValue) || ViewManager is null)
            return;

        var view = e.NewValue is null ? null : ViewManager.CreateAndBindViewForModelIfNecessary(e.NewValue);
        // A view kept by its model may still sit in the host that showed it before.
        if (view is FrameworkElement { Parent: ContentControl oldHost } && !ReferenceEquals(oldHost, d))
            oldHost.Content = null;

        switch (d)
        {
            case ContentControl control:
                control.Content = view;
                break;
            case ContentPresenter presenter:
                presenter.Content = view;
                break;
            default:
                throw new InvalidOperationException($"View.Model can only be set on a ContentControl or ContentPresenter, not on {d.GetType().Name}");
        }
    }
}
