using System;

namespace IS.DaldeNia.BLL.Common
{
    /// <summary>
    /// A service that owns resources and is disposed by its caller.
    /// </summary>
    public interface IServiceBL : IDisposable
    {
    }
}
