/*
 * Single-argument callback signatures for float, string and int values, each returning nothing.
 */
namespace GALMEZA.Patterns
{
    public delegate void FloatHandler(float value);
    public delegate void StringHandler(string value);
    public delegate void IntHandler(int value);
}
