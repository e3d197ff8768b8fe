using Castle.DynamicProxy;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace Portals.ObroLin.Web.Data
{
    public class LoadBeforeSetInterceptor : IInterceptor
    {
        private readonly IInterceptor _lazyLoadingInterceptor;
        private readonly EntityEntry _entry;

        public LoadBeforeSetInterceptor(IInterceptor lazyLoadingInterceptor, EntityEntry entry)
        {
            _lazyLoadingInterceptor = lazyLoadingInterceptor;
            _entry = entry;
        }

        public static void Attach(object sender, EntityTrackedEventArgs e)
        {
            if (e.FromQuery && e.Entry.Entity is IProxyTargetAccessor proxy)
            {
                var interceptors = proxy.GetInterceptors();
                interceptors[0] = new LoadBeforeSetInterceptor(interceptors[0], e.Entry);
            }
        }

        public void Intercept(IInvocation invocation)
        {
            var name = invocation.Method.Name;
            if (name.StartsWith("set_") && _entry.State != EntityState.Detached
                && _entry.Metadata.FindNavigation(name[4..]) is { IsCollection: false } navigation && !navigation.ForeignKey.IsOwnership)
            {
                var reference = _entry.Reference(navigation.Name);
                if (!reference.IsLoaded)
                {
                    reference.Load();
                }
            }

            _lazyLoadingInterceptor.Intercept(invocation);
        }
    }
}
