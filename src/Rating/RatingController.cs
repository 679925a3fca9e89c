namespace Rating
{
    /// <summary>
    /// Counts the player's rating values (hunted animals, gathered resources...) and keeps them in
    /// the prefs through RatingData.
    /// </summary>
    public class RatingController : SingletonMonoBehaviour<RatingController>
    {
        private readonly RatingData _data = new RatingData();

        protected override void OnAwake()
        {
            _data.Load();
        }

        public void ApplyValue(RatingType type, int value = 1)
        {
            _data.AddValue(type, value);
            _data.Cache();
        }
    }
}
