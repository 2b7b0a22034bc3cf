using System;

[Serializable]
public class BrainstormProperties
{
    /// <summary>
    /// Brainstorm's infos (code & id related to db)
    /// </summary>
    public string code;
    public string name;
    public string imageID;
    public int idBrainstorm;
    public string brainstormDate;

    /// <summary>
    /// State, role of the user and background
    /// </summary>
    public int idBrainstormStatus;
    public string libBrainstormStatus;
    public int idBrainstormRole;
    public string libBrainstormRole;
    public int idBrainstormBackground;
    public string libBrainstormBackground;

    /// <summary>
    /// Participants and invitation of the user
    /// </summary>
    public string organisatorName;
    public string nbrParticipants;
    public int idInvState;
    public string libInvState;
}
