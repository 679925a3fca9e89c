namespace Rating
{
    /// <summary>
    /// One row of a rating table from the rating server: a player, the country and the value.
    /// </summary>
    public class GetRatingInfo
    {
        public string userName;
        public string country;
        public int value;
    }
}
