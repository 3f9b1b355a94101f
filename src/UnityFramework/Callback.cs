/*
 * The callback delegates the whole game hands around: with no argument, one or two.
 */
public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
