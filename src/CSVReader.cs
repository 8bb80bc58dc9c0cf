using UnityEngine;
using System;
using System.Linq;
using System.Text.RegularExpressions;


public class CSVReader : MonoBehaviour
{
    // Outputs the content of a 2D array, useful for checking the importer
    static public void DebugOutputGrid(string[,] grid)
    {
         string textOutput = "";
         // GetUpperBound returns the last index, and the grid is sized one larger than the data,
         // so these loops cover exactly the filled cells.
         for (int y = 0; y < grid.GetUpperBound( 1 ); y++)
         {
             for (int x = 0; x < grid.GetUpperBound( 0 ); x++)
             {

                 textOutput += grid[x, y];
                 textOutput += "|";
             }
             textOutput += "\n";
         }
         Debug.Log(textOutput);
    }
    
    // Splits a CSV file into a 2D string array
     static public string[,] SplitCsvGrid(string csvText)
     {
         // Splits on '\n' only; any '\r' stays at the line end, and SplitCsvLine's pattern drops
         // it.
         string[] lines = csvText.Split("\n"[0]);    // Splits the file into an array of lines
     
         // Finds the max width of all the lines
         int width = 0;
         for (int i = 0; i < lines.Length; i++)
         {
             string[] row = SplitCsvLine(lines[i]);
             width = Mathf.Max(width, row.Length);
         }
           
         // Creates a new 2D string grid to output to
         string[,] outputGrid = new string[width + 1, lines.Length + 1] ;
         for (int y = 0; y < lines.Length; y++)
         {
             string[] row = SplitCsvLine(lines[y]);
             for (int x = 0; x < row.Length; x++)
             {
                 // Add the resulting strings to the 2D grid

                 outputGrid[x, y] = row[x];
                 // Replaces "" with " in the output.
                 outputGrid[x, y] = outputGrid[x, y].Replace("\"\"", "\"");
             }
         }
     
        return outputGrid;
     }
     
     // splits a CSV row
     static public string[] SplitCsvLine(string line)
     {
        // A field is either empty, quoted (where "" stands for a literal quote), or a run without
        // commas or line breaks; quoted fields must not span lines, because the text was already
        // split on newlines.
        return (from System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(line, 
            @"(((?<x>(?=[,\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture) 
            select m.Groups[1].Value).ToArray();
     }
}
