/*
 * Serializable wrapper holding a list of Cord2 values in one field.
 */
using System;
using System.Collections.Generic;
[Serializable]
public class Cord2List
{
    public List<Cord2> cord2s = new List<Cord2>();
}
