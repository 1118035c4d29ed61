using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Stylet;

namespace JaldeVia.UI.WPF.Common.Extensions;

/// <summary>
/// Registers the screens and views of UI assemblies. A type already registered (such as the singleton root view model)
/// keeps its registration.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Each screen is transient and gets a Func&lt;T&gt; factory, which the container does not supply by itself.
    /// </summary>
    public static IServiceCollection AddStyletScreens(this IServiceCollection services, params Assembly[] assemblies)
    {
        var factory = typeof(ServiceCollectionExtensions).GetMethod(nameof(Factory), BindingFlags.NonPublic | BindingFlags.Static)!;
        foreach (var type in ConcreteTypes<IScreen>(assemblies))
        {
            services.TryAddTransient(type);
            var create = factory.MakeGenericMethod(type);
            services.TryAddTransient(typeof(Func<>).MakeGenericType(type), s => create.Invoke(null, [s])!);
        }
        return services;
    }

    public static IServiceCollection AddUserControls(this IServiceCollection services, params Assembly[] assemblies)
    {
        foreach (var type in ConcreteTypes<UserControl>(assemblies))
            services.TryAddTransient(type);
        return services;
    }

    public static IServiceCollection AddWindows(this IServiceCollection services, params Assembly[] assemblies)
    {
        foreach (var type in ConcreteTypes<Window>(assemblies))
            services.TryAddTransient(type);
        return services;
    }

    private static Func<T> Factory<T>(IServiceProvider services) where T : notnull => () => services.GetRequiredService<T>();

    private static IEnumerable<Type> ConcreteTypes<T>(IEnumerable<Assembly> assemblies)
    {
        return assemblies.SelectMany(a => a.GetTypes())
            .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && typeof(T).IsAssignableFrom(t));
    }
}
