namespace GarnoNo
{
    /// <summary>
    /// An object ObjectPooler hands out and takes back. Init runs each time it is handed out;
    /// Deactivate runs CleanUp and switches it off, which returns it to the pool.
    /// </summary>
    public abstract class PoolableObject : RGMonoBehaviour
    {
        public abstract void Init();

        public abstract void CleanUp();

        public void Deactivate()
        {
            if (!gameObject.activeSelf) return;

            CleanUp();
            gameObject.SetActive(false);
        }
    }
}
