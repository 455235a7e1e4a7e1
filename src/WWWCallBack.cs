// Gets the text of a web service reply.
public delegate void WWWCallBack(string result);
