namespace IS.DaldeNia.Platform.BLL.CreateItemStrategy.CreateParamTypes.Interface
{
    /// <summary>
    /// Parameters of the creation of a new item.
    /// </summary>
    public interface ICreateParam
    {
    }
}
