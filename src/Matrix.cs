/*
 * Keeps a grid of placed items sharing one group id and converts it to and from a saved form of
 * positions. The jagged array is kept rectangular: CreateMatrix gives every row the same length,
 * and range checks take row 0's length for all rows. ExpandMatrixWithElement places an item at a
 * row and column offset from an existing root item, growing the grid through ExpandMatrix when the
 * target lies outside it. Empty cells are null in the live grid and Vector3.zero in the saved one.
 */
using UnityEngine;
using GameItems;

[System.Serializable]
public class Matrix : Object
{
    public int id;
    public PlaceItem[][] placeItemMatrix;

    public Matrix()
    {
        placeItemMatrix = new PlaceItem[1][];
        placeItemMatrix[0] = new PlaceItem[1];
    }

    public Matrix(int id, PlaceItem item)
    {
        this.id = id;

        placeItemMatrix = new PlaceItem[1][];
        placeItemMatrix[0] = new PlaceItem[] { item };
    }

    /// <summary>
    /// Восстановление из сериализованной матрицы
    /// </summary>
    public Matrix(SerializableMatrix sm)
    {
        
        id = sm.matrixID;
        // Grid size comes from the first saved row, assuming every row matches it.
        placeItemMatrix = CreateMatrix(sm.PlaceItemsMatrix.Length, sm.PlaceItemsMatrix[0].Length);

        for (int i = 0; i < sm.PlaceItemsMatrix.Length; i++)
        {
            for (int j = 0; j < sm.PlaceItemsMatrix[i].Length; j++)
            {
                if (sm.PlaceItemsMatrix[i][j] == Vector3.zero) continue;   // an empty cell is saved as zero
                // Instantiate is callable unqualified because the class derives from
                // UnityEngine.Object. Each filled cell gets a fresh copy of the prefab at Items/
                // plus the saved path, all with the one shared rotation.
                GameObject item = Instantiate(Resources.Load("Items/"+sm.path)) as GameObject;
               
                item.transform.position = sm.PlaceItemsMatrix[i][j];
                item.transform.rotation = sm.rotation;
                PlaceItem placeItem = item.GetComponent<PlaceItem>();
                placeItemMatrix[i][j] = placeItem;
                placeItem.matrixId = sm.matrixID;
                placeItem.Place(true);
            }
        }
    }

    /// <summary>
    /// Inverse of the restoring constructor: null cells become Vector3.zero, filled ones their
    /// world position.
    /// </summary>
    public static Vector3[][] ToVector3(PlaceItem[][] placeItems)
    {
        Vector3[][] vectors = new Vector3[placeItems.Length][];
        for (int i = 0; i < vectors.Length; i++)
            vectors[i] = new Vector3[placeItems[i].Length];

        for (int i = 0; i < placeItems.Length; i++)
            for (int j = 0; j < placeItems[i].Length; j++)
            {
                if (placeItems[i][j] != null)
                    vectors[i][j] = placeItems[i][j].transform.position;
                else vectors[i][j] = Vector3.zero;
            }

        return vectors;
    }

    public PlaceItem[][] CreateMatrix(int newI, int newJ)
    {
        PlaceItem[][] newMatrix = new PlaceItem[newI][];
        for (int i = 0; i < newMatrix.Length; i++)
        {
            newMatrix[i] = new PlaceItem[newJ];
        }

        return newMatrix;
    }

    public void ExpandMatrix(int iDelta, int jDelta, PlaceItem rootItem)
    {
        Debug.Log("iDelta  "+ iDelta);
        Debug.Log("jDelta  " + jDelta);

        MatrixVector2 rootPosition = FindPosition(rootItem, placeItemMatrix);
        int finalPositionI = rootPosition.i + iDelta;
        int finalPositionJ = rootPosition.j + jDelta;


        // Grows only when the target cell is outside the grid, and then by the full absolute
        // offset on each axis.
        if (CheckOutOfRange(finalPositionI, finalPositionJ, placeItemMatrix))
        {
            int newI = placeItemMatrix.Length + Mathf.Abs(iDelta);
            int newJ = placeItemMatrix[0].Length + Mathf.Abs(jDelta);

            PlaceItem[][] newMatrix = CreateMatrix(newI, newJ);

            int additionalI = 0;
            // A negative offset puts the new rows or columns first, shifting old items by its
            // size. Example: 1×1 grid, root at (0,0), iDelta −1: target (−1,0) is out of range,
            // the grid becomes 2×1 and the root moves to (1,0).
            if (iDelta < 0) additionalI = -iDelta;

            int additionalJ = 0;
            if (jDelta < 0) additionalJ = -jDelta;

            for (int i = 0; i < placeItemMatrix.Length; i++)
            {
                for (int j = 0; j < placeItemMatrix[i].Length; j++)
                {
                    newMatrix[i + additionalI][j + additionalJ] = placeItemMatrix[i][j];
                }
            }
            placeItemMatrix = newMatrix;
        }

    }

    public static PlaceItem GetElementFromArray(int i, int j, PlaceItem[][] matrix)
    {
        // Rows or columns past the end give null; the column count is taken from row 0.
        if ((matrix.Length - 1) < i)
            return null;
        if ((matrix[0].Length - 1) < j)
            return null;

        return matrix[i][j];
    }

    public bool CheckOutOfRange(int i, int j, PlaceItem[][] matrix)
    {
        // Negative indices count as out of range, which is how ExpandMatrix detects a negative
        // offset.
        if (i < 0 || j < 0)
            return true;
        if ((matrix.Length - 1) < i)
            return true;
        if ((matrix[0].Length - 1) < j)
            return true;

        return false;
        
    }

    public void ExpandMatrixWithElement(int iDelta, int jDelta, PlaceItem newItem, PlaceItem rootItem)
    {
        // A zero offset would target the root's own cell.
        if (iDelta == 0 && jDelta == 0)
            throw new System.Exception("No delta");

        ExpandMatrix(iDelta, jDelta, rootItem);

        // Looked up again because a negative expansion moves the root; in the example above it is
        // now at (1,0), so the new item lands at (0,0).
        MatrixVector2 rootPosition = FindPosition(rootItem, placeItemMatrix);
        Debug.Log(string.Format("NEW rootPositon i : {0} j : {1}", rootPosition.i, rootPosition.j));
        
        int finalPositionI = rootPosition.i + iDelta;
        int finalPositionJ = rootPosition.j + jDelta;
        Debug.Log("finalPositionI _ " + finalPositionI + "    finalPositionJ _ " + finalPositionJ);

        // An occupied target throws instead of replacing the item already there.
        if (placeItemMatrix[Mathf.Abs(finalPositionI)][Mathf.Abs(finalPositionJ)] != null)
        {
            throw new System.Exception("Try to change existing");
        }
        placeItemMatrix[Mathf.Abs(finalPositionI)][Mathf.Abs(finalPositionJ)] = newItem;
        
    }

    public static MatrixVector2 FindPosition(PlaceItem item, PlaceItem[][] matrix)
    {
        for (int i = 0; i < matrix.Length; i++)
        {
            for (int j = 0; j < matrix[i].Length; j++)
            {
                if (matrix[i][j] == item)
                {
                    return new MatrixVector2(i, j);
                }
            }
        }
        // An absent item logs an error and reports (0,0), which callers cannot tell apart from the
        // top-left cell.
        Debug.LogError("matrix not contains " + item);
        return new MatrixVector2(0, 0);
    }

    public static void OutPut(PlaceItem[][] matrix)
    {
        for (int i = 0; i < matrix.Length; i++)
        {
            string toOut = i.ToString();
            for (int j = 0; j < matrix[i].Length; j++)
            {
                // Each row logs its index, then every cell's position or NULL, separated by tabs.
                toOut += ("\t\t" + (GetElementFromArray(i, j, matrix) != null ? matrix[i][j].transform.position.ToString() : "NULL"));
            }
            Debug.Log(toOut);
        }
    }
}
