//PLATFORM_TYPE は UmengAnalytics.PLATFORM_TYPE を指す
global using PLATFORM_TYPE = UmengAnalytics.PLATFORM_TYPE;
