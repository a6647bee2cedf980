/*
 * Progress callbacks of the symbol and address-book readers: current count of total.
 */
public delegate void ProgressCallback(int current, int total);

public delegate void ProgressCallback2(int current, int total);
