/*
 * Holds one message's fields: ids, sender login, text, date, avatar path, counts, new flag.
 */
using UnityEngine;

class Message
{
    public int      idMess;
    public string   msg;
    public int      idFrom;
    public string   login;
    public string   date;
    public string   pathToAva;
    public int      countMsg;
    public bool     bNew;
}
