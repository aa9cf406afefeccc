/*
 * Player name scheme that writes its name to a label and picks the first listed name that is not
 * already taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class NameCustomization
{
    public string Name;
    
    public string[] PlayerTextMeshText;

    public NameCustomization(NameCustomization name)
    {
        // ToArray gives this copy its own array, so editing its names leaves the source unchanged.
        PlayerTextMeshText = name.PlayerTextMeshText.ToArray();
        Name = name.Name;
    }

    public void ApplyTo(ICuve appliant)
    {
        appliant.PlayerName.text = Name;
    }

    public string GetFirstAvailableName(ISet<string> unavailableNames)
    {
        foreach (var nameToTest in PlayerTextMeshText)
        {
            if (!unavailableNames.Contains(nameToTest))
            {
                return nameToTest;
            }
        }

        // When every listed name is taken, or the list is empty, the fixed fallback "p9" is
        // returned.
        return "p9";
    }
}
