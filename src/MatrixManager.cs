/*
 * Keeps each group of joined placed items as a Matrix grid in matrixList, keyed by an integer id.
 * NewElement either starts a grid under a random id or grows an existing one by a row and column
 * offset, and WallDelete then hides wall objects where two cells touch. While the component is
 * enabled, saving and loading follow SaveController's events. Grids become SerializableMatrix
 * entries in an XML file, and loading rebuilds the list and reruns WallDelete.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// matrix manager
/// </summary>
public class MatrixManager : MonoBehaviour
{
    /// <summary>
    /// CULT instance
    /// </summary>
    public static MatrixManager instance;
    /// <summary>
    /// all Matrix
    /// </summary>
    public List<Matrix> matrixList = new List<Matrix>();

    /// <summary>
    /// The item is stamped with the id before the grid is stored, so the item and its Matrix agree
    /// on the id that FindMatrixById searches for.
    /// </summary>
    public void NewMatrix(int id, GameItems.PlaceItem placeItem)
    {
        Matrix newMatrix = new Matrix(id, placeItem);

        placeItem.matrixId = id;
        matrixList.Add(newMatrix);

        Debug.Log(newMatrix.id);
        Debug.LogError(newMatrix.placeItemMatrix + " " + newMatrix.placeItemMatrix.Length);

        foreach (Matrix m in matrixList)
        {
            Debug.Log(m);
            Debug.Log(m.id);
            Debug.Log(m.placeItemMatrix);
        }
    }

    /// <summary>
    /// Returns the first grid with that id, or null when none matches; with duplicate ids the
    /// earlier-added grid wins.
    /// </summary>
    public Matrix FindMatrixById(int id)
    {
        return matrixList.FirstOrDefault(matrix => matrix.id == id);
    }

    /// <summary>
    /// Assigned in Start rather than Awake, so scripts reading instance during their own Awake get
    /// null.
    /// </summary>
    private void Start()
    {
        instance = this;
    }

    /// <summary>
    /// Logs one line per row, joining cell names with underscores and writing null_ for empty
    /// cells: a row holding item A then an empty cell prints A_null_.
    /// </summary>
    public void PrintMatrix(GameItems.PlaceItem[][] matrix)
    {
        Debug.Log("___________________________________");
        for (int i = 0; i < matrix.Length; i++)
        {
            string str = string.Empty;
            for (int j = 0; j < matrix[i].Length; j++)
            {
                if (matrix[i][j] != null)
                {
                    str += matrix[i][j].name + "_";
                }
                else
                {
                    str += "null_";
                }
            }

            Debug.Log(str);
        }

        Debug.Log("___________________________________");
    }

    /// <summary>
    /// ID 0 means the item belongs to no grid yet. delta holds the column offset in x and the row
    /// offset in y. The int casts truncate toward zero, so 1.7 becomes 1 and -0.6 becomes 0.
    /// </summary>
    public void NewElement(GameItems.PlaceItem rootItem, GameItems.PlaceItem placeItem, int ID, Vector2 delta)
    {
        Debug.Log(string.Format(" deltaI : {0} , deltaJ : {1}", (int) delta.y, (int) delta.x));
        if (ID == 0)
        {
            // The int overload of Random.Range excludes its upper bound, so new ids fall in 0 to
            // 999999; rootItem plays no part on this path.
            NewMatrix(Random.Range(0, 1000000), placeItem);
        }
        else
        {
            Matrix currentMatrix = FindMatrixById(ID);

            Debug.LogWarning("currentMatrix " + currentMatrix);

            Debug.LogWarning("____________ INPUT_MATRIX ___________");
            Matrix.OutPut(currentMatrix.placeItemMatrix);

            Debug.LogWarning("____________ PRE_EXPANDED ___________");

            foreach (Matrix m in matrixList)
            {
                Debug.Log(m);
                Debug.Log(m.id);
                Debug.Log(m.placeItemMatrix);
            }

            currentMatrix.ExpandMatrixWithElement((int) delta.y, (int) delta.x, placeItem, rootItem);
            Debug.LogWarning("____________ Post_EXPANDED ___________");

            foreach (Matrix m in matrixList)
            {
                Debug.Log(m);
                Debug.Log(m.id);
                Debug.Log(m.placeItemMatrix);
            }

            placeItem.matrixId = ID;

            // Runs after the expansion so the newly placed item and its neighbours lose the walls
            // that now face each other.
            WallDelete(currentMatrix.placeItemMatrix);
        }
    }

    /// <summary>
    /// Each cell's activate array holds four sides: index 3 faces column j-1, 2 faces j+1, 1 faces
    /// row i-1 and 0 faces row i+1. For every adjacent pair of non-null cells both facing sides are
    /// turned off, so items at [0][0] and [0][1] lose activate[2] and activate[3]. Nothing here
    /// turns a side back on.
    /// </summary>
    public void WallDelete(GameItems.PlaceItem[][] matrix)
    {
        for (int i = 0; i < matrix.Length; i++)
        {
            for (int j = 0; j < matrix[i].Length; j++)
            {
                if (matrix[i][j] == null) continue; //если pos нет, то и смысла смотреть соседей нету
                if (j != 0 && matrix[i][j - 1] != null) //относительно горизонтали
                {
                    matrix[i][j]
                        .activate[3]
                        .SetActive(false);
                    matrix[i][j - 1]
                        .activate[2]
                        .SetActive(false);
                }

                if (j != matrix[i].Length - 1 && matrix[i][j + 1] != null) //относительно горизонтали
                {
                    matrix[i][j]
                        .activate[2]
                        .SetActive(false);
                    matrix[i][j + 1]
                        .activate[3]
                        .SetActive(false);
                }

                if (i != 0 && matrix[i - 1][j] != null) //относительно вертикали
                {
                    matrix[i][j]
                        .activate[1]
                        .SetActive(false);
                    matrix[i - 1][j]
                        .activate[0]
                        .SetActive(false);
                }

                if (i != matrix.Length - 1 && matrix[i + 1][j] != null) //относительно вертикали
                {
                    matrix[i][j]
                        .activate[0]
                        .SetActive(false);
                    matrix[i + 1][j]
                        .activate[1]
                        .SetActive(false);
                }
            }
        }
    }

    #region save

    /// <summary>
    /// onSave and onLoad are static events, so the handlers are removed again in OnDisable;
    /// otherwise a disabled or destroyed manager would still be called on every save and load.
    /// </summary>
    private void OnEnable()
    {
        SaveController.onSave += Save;
        SaveController.onLoad += Loading;
    }

    private void OnDisable()
    {
        SaveController.onSave -= Save;
        SaveController.onLoad -= Loading;
    }

    public void Loading()
    {
        // ReadFromXmlFile turns a missing or unreadable file into an empty list, in which case
        // matrixList is simply cleared and stays empty.
        SerializableMatrix[] serialMatrix = SaveLoadMatrix.Load().ToArray();
        if (serialMatrix == null)
        {
            return;
        }

        matrixList.Clear();
        foreach (SerializableMatrix matrix in serialMatrix)
        {
            Matrix newMatrix = new Matrix(matrix);
            matrixList.Add(newMatrix);
            // Each rebuilt grid goes through WallDelete so touching sides are hidden again after a
            // load.
            WallDelete(newMatrix.placeItemMatrix);
        }
    }

    /// <summary>
    /// Static variant that serializes a given list the same way as the instance Save; only the
    /// instance Save is subscribed to onSave.
    /// </summary>
    public static void Save(List<Matrix> matrixList)
    {
        foreach (Matrix m in matrixList)
        {
            Debug.Log(m);
            Debug.Log(m.id);
            Debug.Log(m.placeItemMatrix);
        }

        List<SerializableMatrix> serialList =
            matrixList.Select(matrix => new SerializableMatrix(matrix.placeItemMatrix, matrix.id)).ToList();

        SaveLoadMatrix.Save(serialList);
    }

    /// <summary>
    /// Handler for SaveController.onSave: pairs each grid with its id as a SerializableMatrix and
    /// writes the whole list out.
    /// </summary>
    public void Save()
    {
        Debug.LogError("__________________SAVE");
        Debug.Log(matrixList);
        Debug.Log(matrixList.Count);
        foreach (Matrix m in matrixList)
        {
            Debug.Log(m);
            Debug.Log(m.id);
            Debug.Log(m.placeItemMatrix);
        }

        List<SerializableMatrix> serialList =
            matrixList.Select(matrix => new SerializableMatrix(matrix.placeItemMatrix, matrix.id)).ToList();

        SaveLoadMatrix.Save(serialList);
    }

    #endregion
}

internal static class SaveLoadMatrix
{
    private static readonly string filename = "matrix.xml";

    /// <summary>
    /// In the persistent data folder, beside the other saves.
    /// </summary>
    private static string fullPath
    {
        get { return Application.persistentDataPath + "/" + filename; }
    }

    /// <summary>
    /// FileMode.Create truncates an existing file, so each save replaces the previous grids instead
    /// of adding to them.
    /// </summary>
    public static void Save(List<SerializableMatrix> serialMatrix)
    {
        System.Xml.Serialization.XmlSerializer xs =
            new System.Xml.Serialization.XmlSerializer(typeof(List<SerializableMatrix>));

        System.IO.FileStream file = new FileStream(fullPath, FileMode.Create);

        xs.Serialize(file, serialMatrix);
        file.Close();

        Debug.Log("Serialization...");
        Debug.Log("fullPath = " + fullPath);
    }

    /// <summary>
    /// With append true the serialized object goes after the existing file contents; the finally
    /// block closes the writer even when serialization throws.
    /// </summary>
    public static void WriteToXmlFile<T>(string filePath, T objectToWrite, bool append = false) where T : new()
    {
        TextWriter writer = null;
        try
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            writer = new StreamWriter(filePath, append);
            serializer.Serialize(writer, objectToWrite);
        }
        finally
        {
            if (writer != null)
                writer.Close();
        }
    }

    /// <summary>
    /// Any exception, such as a missing file or malformed XML, is swallowed and answered with a new
    /// T, which for Load is an empty list; the reader is closed in finally either way.
    /// </summary>
    public static T ReadFromXmlFile<T>(string filePath) where T : new()
    {
        TextReader reader = null;
        try
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            reader = new StreamReader(filePath);
            return (T) serializer.Deserialize(reader);
        }
        catch (System.Exception)
        {
            return new T();
        }
        finally
        {
            if (reader != null)
                reader.Close();
        }
    }

    public static List<SerializableMatrix> Load()
    {
        return ReadFromXmlFile<List<SerializableMatrix>>(fullPath);
    }
}
