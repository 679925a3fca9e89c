/// <summary>
/// struct contain matrix coordinate (position object in matrix)
/// </summary>
[System.Serializable]
public struct MatrixVector2
{
    /// <summary>
    /// i is the row index and j the column index, matching matrix[i][j].
    /// </summary>
    public int i;
    public int j;

    public MatrixVector2(int i, int j)
    {
        this.i = i;
        this.j = j;
    }
}
