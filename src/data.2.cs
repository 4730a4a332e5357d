/*
 * Plain data holder for two image strings and integer point arrays.
 */
using UnityEngine;

public class data
{
    public string image_1;
    public string image_2;
    /// <summary>
    /// Jagged array that starts null, because no initializer is present.
    /// </summary>
    public int[][] points;
}
