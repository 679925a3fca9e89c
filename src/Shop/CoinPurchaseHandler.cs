using UnityEngine;


namespace Shop
{
}
