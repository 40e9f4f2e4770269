using System;

namespace Garlatix
{
    /// <summary>
    /// MarkupExtension.ProvideValue をコードから呼ぶためのサービスプロバイダ。
    /// Serves no service, so a DynamicResourceExtension returns its resource reference.
    /// </summary>
    public class ValueProvider : IServiceProvider
    {
        public object GetService(Type serviceType)
        {
            return null;
        }
    }
}
