/*
 * Rolls N six-sided dice and returns the highest face; N of zero or less returns 0.
 */
using UnityEngine;

public class AddTools
{
    public AddTools() { }

    public int Nmaxd6(int N)
    {
        int max = 0;

        for (int i = 0; i < N; i++)
        {
            int nr = Random.Range(1, 7);
            if (nr > max)
            {
                max = nr;
            }
        }

        return max;
    }
}
