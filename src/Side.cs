/*
 * A superpower where a side is an int: 1 USSR, 2 USA.
 */
public enum Side
{
    USSR = 1,
    USA = 2
}
