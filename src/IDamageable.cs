public interface IDamageable
{
    void Damage();
}
