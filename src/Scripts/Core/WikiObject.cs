/*
 * Plain data holder that carries only an object template file string.
 */
using UnityEngine;

public class WikiObject {
    public string objectTemplateFile;
}
