/*
 * Serializable record whose only field is one int list id.
 */
using System;

namespace Param
{
    [Serializable]
    public class MaterialCombineList : JsonParamBase
    {
        public int id;                      //リスト情報 
    }
}
