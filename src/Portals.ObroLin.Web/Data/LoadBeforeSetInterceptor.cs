/*
 * Wraps the lazy-loading interceptor of entity proxies created by queries. When a single-valued
 * navigation is set, its getter is read first, which triggers its lazy load, and only then does
 * the setter run. Attach is hooked to the change tracker's Tracked event and puts the wrapper in
 * the first interceptor slot. Every intercepted call is then forwarded to the wrapped interceptor.
 */
using Castle.DynamicProxy;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Portals.ObroLin.Web.Data
{
    public class LoadBeforeSetInterceptor : IInterceptor
    {
        private readonly IInterceptor _lazyLoadingInterceptor;
        private readonly IEntityType _entityType;

        public LoadBeforeSetInterceptor(IInterceptor lazyLoadingInterceptor, IEntityType entityType)
        {
            _lazyLoadingInterceptor = lazyLoadingInterceptor;
            _entityType = entityType;
        }

        public static void Attach(object sender, EntityTrackedEventArgs e)
        {
            // Only entities materialised by a query are wrapped; entities added in code keep their
            // interceptors.
            if (e.FromQuery && e.Entry.Entity is IProxyTargetAccessor proxy)
            {
                var interceptors = proxy.GetInterceptors();
                interceptors[0] = new LoadBeforeSetInterceptor(interceptors[0], e.Entry.Metadata);
            }
        }

        public void Intercept(IInvocation invocation)
        {
            var name = invocation.Method.Name;
            // name[4..] strips "set_" to get the property name; collection navigations and plain
            // properties are skipped.
            if (name.StartsWith("set_") && _entityType.FindNavigation(name[4..]) is { IsCollection: false } navigation)
            {
                // The getter is called on the proxy, so it goes through the lazy-loading path and
                // the current related entity is loaded before the setter replaces it.
                navigation.PropertyInfo.GetValue(invocation.Proxy);
            }

            _lazyLoadingInterceptor.Intercept(invocation);
        }
    }
}
