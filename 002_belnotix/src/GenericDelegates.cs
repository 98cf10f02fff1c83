/// <summary>
/// Declares global Action and Func delegates taking zero to four parameters, where each Func puts
/// its return type R as the last type parameter.
/// </summary>
public delegate void Action();
public delegate void Action<T1>(T1 t1);
public delegate void Action<T1,T2>(T1 t1,T2 t2);
public delegate void Action<T1,T2,T3>(T1 t1,T2 t2,T3 t3);
public delegate void Action<T1,T2,T3,T4>(T1 t1,T2 t2,T3 t3,T4 t4);
public delegate R Func<R>();
public delegate R Func<T1,R>(T1 t1);
public delegate R Func<T1,T2,R>(T1 t1,T2 t2);
public delegate R Func<T1,T2,T3,R>(T1 t1,T2 t2,T3 t3);
public delegate R Func<T1,T2,T3,T4,R>(T1 t1,T2 t2,T3 t3,T4 t4);
