/*
 * Stores a typed data string as a SQLite row; the database assigns Id on insert.
 */
using SQLite;
using System;

namespace DallaTo.Models
{
    public class CodeImage
    {
        [PrimaryKey, AutoIncrement]  
        public int Id { get; set; }
        public string Type { get; set; }
        public string ItemData { get; set; }
    }






}
