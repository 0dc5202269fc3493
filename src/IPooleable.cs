/// <summary>
/// Pooled objects reset themselves here each time ObjectPooler hands them out again.
/// </summary>
public interface IPooleable
{
    void OnSpawn();
}
