/*
 * XML-serializable snapshot of a grid of placed items. The constructor reads the item id, matrix
 * id and rotation from the first non-null element and stores the grid as Vector3 positions through
 * Matrix.ToVector3. Cast turns the snapshot back into a Matrix.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using GameItems;
/// <summary>
/// Serializable form of a matrix of placed items.
/// </summary>
[Serializable]
[XmlRoot("SerializableMatrix")]
public struct SerializableMatrix {
	public int itemID;
	public int matrixID;
	public Quaternion rotation;
	public Vector3[][] PlaceItemsMatrix;

	public SerializableMatrix(PlaceItem[][] placeItemsMatrix, int matrixId){
		// Takes the first non-null row and that row's first non-null item; Enumerable.First throws
		// if either does not exist.
		PlaceItem first=placeItemsMatrix.First(x=>x!=null).First(x=>x!=null);
		itemID=first.items[0].id;
		matrixID=first.matrixId;
		rotation=first.transform.rotation;
		PlaceItemsMatrix=Matrix.ToVector3(placeItemsMatrix);
	}

	/// <summary>
	/// Turns the stored item id back into a name through DB_Core.
	/// </summary>
	public string path{
		get{
			return DB_Core.IdToName(itemID);
		}
	}

	public static Matrix Cast(SerializableMatrix source){
		return new Matrix(source);
	}
}
