using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

internal class Pair<T1, T2>
{
    public T1 First;
    public T2 Second;

    public Pair(T1 First, T2 Second)
    {
        try
        {
            this.First = First;
            this.Second = Second;
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message.ToString());
        }
    }
}

internal class Triple<T1, T2, T3>
{
    public T1 First;
    public T2 Second;
    public T3 Third;

    public Triple(T1 First, T2 Second, T3 Third)
    {
        this.First = First;
        this.Second = Second;
        this.Third = Third;
    }
}


/// <summary>
/// Ini files reader
/// Note :
/// If keys have the same name, the search returns the first key's value
/// </summary>
internal class IniFile
{
    private List<Pair<string, List<Pair<string, string>>>> Categories;
    private string FileName;

    public IniFile(string FileName)
    {
        try
        {
            this.FileName = FileName;
            Categories = new List<Pair<string, List<Pair<string, string>>>>();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message.ToString());
        }
    }

    /// <summary>
    /// Read the file..
    /// </summary>
    /// <returns>if the file has been succesfully read</returns>
    public bool Read()
    {
        StreamReader inputFile = null;
        try
        {
            FileInfo fileInfo = new FileInfo(FileName);

            if (fileInfo.Exists == false)
                return false;

            inputFile = fileInfo.OpenText();

            string CurrentCategory = "";
            List<Pair<string, string>> CurrentPairs = new List<Pair<string, string>>();

            do
            {
                string Reader = inputFile.ReadLine();

                if (Reader == null)
                    break;

                if (Reader.IndexOf(';') >= 0)
                {
                    Reader = Reader.Substring(0, Reader.IndexOf(';')).Trim();
                }
                else
                {
                    Reader = Reader.Trim();
                }

                if (Reader.Length < 2)
                    continue;

                if (Reader[0] == '[' && Reader[Reader.Length - 1] == ']')
                {
                    AddCategory(CurrentCategory, CurrentPairs);
                    CurrentCategory = Reader.Substring(1, Reader.Length - 2);
                    CurrentPairs = new List<Pair<string, string>>();
                }

                if (Reader.IndexOf('=') > 0)
                {
                    string Key = Reader.Substring(0, Reader.IndexOf('=')).Trim();

                    string Value = "";

                    if (Reader.IndexOf('=') < Reader.Length - 1)
                    {
                        Value = Reader.Substring(Reader.IndexOf('=') + 1).Trim();
                    }
                    
                    CurrentPairs.Add(new Pair<string, string>(Key, Value));
                }
            }
            while (!inputFile.EndOfStream);

            AddCategory(CurrentCategory, CurrentPairs);

            inputFile.Close();
            return true;
        }
        catch (Exception ex)
        {
            if (inputFile != null)
                inputFile.Close();
            MessageBox.Show(ex.Message.ToString());
            return false;
        }
    }

    /// <summary>
    /// Internal method to add key pairs to the categories..
    /// </summary>
    private void AddCategory(string Category, List<Pair<string, string>> KeyValuePairs)
    {
        try
        {
            if ("" != Category)
            {
                Categories.Add(new Pair<string, List<Pair<string, string>>>(Category, KeyValuePairs));
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message.ToString());
        }
    }

    /// <summary>
    /// Find a category in the file, but doesn't specify case sensitivity
    /// </summary>
    /// <param name="Category">Category name to find i.e ADC</param>
    /// <returns>a list of all key inside the founded category</returns>
    public List<Pair<string, string>> Find(string Category)
    {
        try
        {
            return Find(Category, false);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message.ToString());
            return null;
        }
    }

    /// <summary>
    /// Find a category in the file
    /// </summary>
    /// <param name="Category">Category name to find i.e ADC</param>
    /// <param name="CaseSensitive">A boolean to indicate if the search is Case sensitive or not</param>
    /// <returns>a list of all key inside the founded category</returns>
    public List<Pair<string, string>> Find(string Category, bool CaseSensitive)
    {
        try
        {
            if (false == CaseSensitive)
                Category = Category.ToLower();

            foreach (Pair<string, List<Pair<string, string>>> pair in Categories)
            {
                if (true == CaseSensitive)
                {
                    if (pair.First == Category)
                    {
                        return pair.Second;
                    }
                }
                else
                {
                    if (pair.First.ToLower() == Category)
                    {
                        return pair.Second;
                    }
                }
            }

            return new List<Pair<string, string>>();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message.ToString());
            return new List<Pair<string,string>>();
        }
    }

    /// <summary>
    /// Find a key inside a category but doesn't specify case sensitivity
    /// </summary>
    /// <param name="Category">Category name to find i.e ADC</param>
    /// <param name="Key">Key name to find i.e CURRENT_MIN_LEVEL</param>
    /// <returns>value for the key inside the category</returns>
    public string Find(string Category, string Key)
    {
        try
        {
            return Find(Category, Key, false);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message.ToString());
            return string.Empty;
        }
    }

    /// <summary>
    /// Find a key inside a category
    /// </summary>
    /// <param name="Category">Category name to find i.e ADC</param>
    /// <param name="Key">Key name to find i.e CURRENT_MIN_LEVEL</param>
    /// <param name="CaseSensitive">A boolean to indicate if the search is Case sensitive or not</param>
    /// <returns>value for the key inside the category</returns>
    public string Find(string Category, string Key, bool CaseSensitive)
    {
        try
        {
            if (false == CaseSensitive)
                Key = Key.ToLower();

            List<Pair<string, string>> keyPair = Find(Category, CaseSensitive);

            foreach (Pair<string, string> pair in keyPair)
            {
                if (true == CaseSensitive)
                {
                    if (pair.First == Key)
                    {
                        return pair.Second;
                    }
                }
                else
                {
                    if (pair.First.ToLower() == Key)
                    {
                        return pair.Second;
                    }
                }
            }

            return null;
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message.ToString());
            return null;
        }
    }

    //Get list of all categories
    public List<Pair<string, List<Pair<string, string>>>> GetAll()
    {
        try
        {
            return Categories;
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message.ToString());
            return null;
        }
    }
}
