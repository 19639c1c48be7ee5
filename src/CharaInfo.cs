/*
 * Holds one owned character: its Id, the texture Ids it owns and the selected TexId, which AddTex
 * sets whenever it adds a texture.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class CharaInfo {
    public int Id;
    public string Name;
    public int TexId;

    public List<int> TexIds;

    public CharaInfo() {
        this.Id = 0;
        this.Name = string.Empty;
        this.TexId = 0;
        this.TexIds = new List<int>();
    }

    /// <summary>
    /// Copies only Id and Name; TexIds starts empty, so the callers shown follow up with AddTex(0).
    /// </summary>
    public CharaInfo(CharaData data) {
        this.Id = data.Id;
        this.Name = data.Name;
        this.TexId = 0;
        this.TexIds = new List<int>();
    }

    public bool IsHaveTex(int texId) {
        return this.TexIds.Contains(texId);
    }

    /// <summary>
    /// Returns false and leaves TexId unchanged when the texture is already owned; otherwise it
    /// appends the texture and makes it the selection.
    /// </summary>
    public bool AddTex(int texId) {
        if (this.IsHaveTex(texId)) {
            return false;
        }

        this.TexIds.Add(texId);

		this.TexId = texId;

        return true;
    }

    public override string ToString() {
        var texIds = new StringBuilder();
        foreach (var tex in this.TexIds) {
            texIds = texIds.Append(tex).Append(" ");
        }

        return string.Format("Id={0}, TexId={1}, TexIds=[{2}]", Id, this.TexId, texIds.ToString());
    }
}
