using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class analyzer : MonoBehaviour
{

    public string directoryPath = "C:/Users/elleren/OneDrive/Desktop/tables/";

    private List<string> fileList = new List<string>();
    private List<float[,]> arrayList = new List<float[,]>();
 
    void Start()
    {
        // Directory.GetFiles throws if the folder does not exist. Only bare file names are kept,
        // not full paths.
        string[] textFiles = Directory.GetFiles(directoryPath);
        
        // Add the file names to the list
        foreach (string filePath in textFiles)
        {
            fileList.Add(Path.GetFileName(filePath));
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
